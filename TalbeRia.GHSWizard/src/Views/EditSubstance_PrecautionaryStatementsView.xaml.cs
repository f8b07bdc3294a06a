/*
 * A RibbonViewTab whose default button clears the selection in the precautionaryStatements list;
 * the code-behind sets no view model.
 */
using System;
using TalbeRia.GHSWizard.ViewModels;
using TalbeRia.Shared;

namespace TalbeRia.GHSWizard.Views
{
	public partial class EditSubstance_PrecautionaryStatementsView : RibbonViewTab
	{

		public EditSubstance_PrecautionaryStatementsView()
		{
			InitializeComponent();
		}

		private void selectDefaultButton_OnClick(object sender, EventArgs e)
		{
			precautionaryStatements.SelectedItems.Clear();
		}

	}
}
