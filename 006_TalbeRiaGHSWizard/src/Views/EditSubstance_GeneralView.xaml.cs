using System.Windows;
using Unity;
using TalbeRia.GHSWizard.ViewModels;
using TalbeRia.Shared;

namespace TalbeRia.GHSWizard.Views
{
	public partial class EditSubstance_GeneralView : RibbonViewTab
	{

		[Dependency]
		public EditSubstance_GeneralViewModel VM
		{
			set { DataContext = value; }
		}

		/// <summary>
		/// The supplier dialog shown by SupplierEditRequest.
		/// </summary>
		[Dependency]
		public SupplierEditViewModel SupplierEditVM
		{
			set { supplierEditView.DataContext = value; }
		}

		/// <summary>
		/// Builds the general tab of the substance editor from its XAML.
		/// </summary>
		public EditSubstance_GeneralView()
		{
			InitializeComponent();
		}

	}
}
