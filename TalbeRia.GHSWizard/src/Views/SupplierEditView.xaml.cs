/*
 * The code-behind only loads the XAML and sets no DataContext.
 */
using TalbeRia.GHSWizard.ViewModels;
using TalbeRia.Shared;

namespace TalbeRia.GHSWizard.Views
{
	public partial class SupplierEditView
	{

		public SupplierEditView()
		{
			InitializeComponent();
		}

	}
}
