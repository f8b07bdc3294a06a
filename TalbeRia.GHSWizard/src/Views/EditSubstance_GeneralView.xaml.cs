/*
 * A RibbonViewTab whose code-behind only loads its XAML and sets no DataContext itself.
 */
using System.Windows;
using TalbeRia.GHSWizard.ViewModels;
using TalbeRia.Shared;

namespace TalbeRia.GHSWizard.Views
{
	public partial class EditSubstance_GeneralView : RibbonViewTab
	{

		public EditSubstance_GeneralView()
		{
			InitializeComponent();
		}

	}
}
