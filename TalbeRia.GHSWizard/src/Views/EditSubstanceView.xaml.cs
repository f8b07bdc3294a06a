/*
 * Substance editor view whose Unity-injected view model becomes its DataContext; the default
 * button selects the first tab.
 */
using System;
using Unity;
using TalbeRia.GHSWizard.ViewModels;

namespace TalbeRia.GHSWizard.Views
{
	public partial class EditSubstanceView
	{

		[Dependency]
		public EditSubstanceViewModel VM
		{
			set { DataContext = value; }
		}

		public EditSubstanceView()
		{
			InitializeComponent();
		}

		private void selectDefaultButton_OnClick(object sender, EventArgs e)
		{
			tabs.SelectedIndex = 0;
		}

	}
}
