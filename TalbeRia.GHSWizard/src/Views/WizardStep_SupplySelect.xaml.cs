/*
 * Wizard step view whose Unity-injected view model becomes its DataContext when resolved.
 */
using Unity;
using TalbeRia.GHSWizard.ViewModels;

namespace TalbeRia.GHSWizard.Views
{
	public partial class WizardStep_SupplySelect
	{
		[Dependency]
		public WizardStep_SupplySelectModel VM
		{
			set { DataContext = value; }
		}

		public WizardStep_SupplySelect()
		{
			InitializeComponent();
		}
	}
}
