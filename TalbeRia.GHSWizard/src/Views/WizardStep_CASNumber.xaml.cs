/*
 * Wizard step whose Unity-injected view model becomes its DataContext; once the step has loaded,
 * keyboard focus moves to casNumberBox.
 */
using System.Windows;
using System.Windows.Controls;
using Unity;
using TalbeRia.GHSWizard.ViewModels;

namespace TalbeRia.GHSWizard.Views
{
	public partial class WizardStep_CASNumber
	{

		[Dependency]
		public WizardStep_CASNumberModel VM
		{
			set { DataContext = value; }
		}

		public WizardStep_CASNumber()
		{
			InitializeComponent();
		}


		private void WizardStep_CASNumber_Loaded(object sender, RoutedEventArgs e)
		{
			casNumberBox.Focus();
		}
	}
}
