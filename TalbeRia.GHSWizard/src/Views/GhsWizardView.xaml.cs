using System;
using System.Windows.Controls;
using Unity;
using TalbeRia.Controls;
using TalbeRia.GHSWizard.ViewModels;

namespace TalbeRia.GHSWizard.Views
{
	public partial class GhsWizardView : HeaderedView
	{
		/// <summary>
		/// Relative URIs of the wizard step pages, used as navigation targets; each must match the
		/// name of a view registered with the content region.
		/// </summary>
		public static readonly Uri CASNumberStep;
		public static readonly Uri SubstanceSelectStep;
		public static readonly Uri ConfirmLabelDetailsStep;
		public static readonly Uri SupplySelectStep;

		/// <summary>
		/// Unity injects the view model after construction, and it becomes the DataContext for all
		/// bindings.
		/// </summary>
		[Dependency]
		public GhsWizardStartViewModel VM
		{
			set { DataContext = value; }
		}

		public GhsWizardView()
		{
			InitializeComponent();
		}

		/// <summary>
		/// Set once per type, before any instance or step navigation uses them.
		/// </summary>
		static GhsWizardView()
		{
			CASNumberStep = new Uri(nameof(WizardStep_CASNumber), UriKind.Relative);
			SubstanceSelectStep = new Uri(nameof(WizardStep_SubstanceSelect), UriKind.Relative);
			ConfirmLabelDetailsStep = new Uri(nameof(WizardStep_ConfirmLabelDetails), UriKind.Relative);
			SupplySelectStep = new Uri(nameof(WizardStep_SupplySelect), UriKind.Relative);
		}
	}
}
