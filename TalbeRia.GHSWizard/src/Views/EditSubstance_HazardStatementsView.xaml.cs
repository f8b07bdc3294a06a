/*
 * A RibbonViewTab whose default button clears the selection in the hazardStatements list; the
 * code-behind sets no view model.
 */
using System;
using TalbeRia.GHSWizard.ViewModels;
using TalbeRia.Shared;

namespace TalbeRia.GHSWizard.Views
{
	public partial class EditSubstance_HazardStatementsView : RibbonViewTab
	{

		public EditSubstance_HazardStatementsView()
		{
			InitializeComponent();
		}

		private void selectDefaultButton_OnClick(object sender, EventArgs e)
		{
			hazardStatements.SelectedItems.Clear();
		}

	}
}
