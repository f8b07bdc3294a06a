/*
 * Wizard step view whose view model, injected by Unity, becomes its DataContext; beyond that it
 * only loads XAML.
 */
using System.Windows;
using System.Windows.Controls;
using Unity;
using TalbeRia.GHSWizard.ViewModels;

namespace TalbeRia.GHSWizard.Views
{
	public partial class WizardStep_SubstanceSelect
	{

		[Dependency]
		public WizardStep_SubstanceSelectModel VM
		{
			set { DataContext = value; }
		}

		public WizardStep_SubstanceSelect()
		{
			InitializeComponent();
		}

	}
}
