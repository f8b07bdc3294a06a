/*
 * Filters a barcode warning's validation results down to the failing ones and groups them by the
 * validator's symbology, so the view can list failures per barcode type. The grouping is built
 * when a request arrives and dropped when the interaction finishes.
 */
using System.Collections.Generic;
using System.Linq;
using TalbeRia.Core.Diagrams.Items.BarcodeValidation;
using TalbeRia.Shared;

namespace TalbeRia.Infrastructure.ViewModels
{
	public class BarcodeWarningViewModel : CancellableNotificationViewModelBase<BarcodeWarningConfirmation>
	{
		private IEnumerable<IGrouping<string, ValidationResult>> failingBarcodes;

		public IEnumerable<IGrouping<string, ValidationResult>> FailingBarcodes => failingBarcodes;

		protected override void OnRequestChanged(BarcodeWarningConfirmation newNotification)
		{
			// This is a deferred LINQ query, so it is evaluated again each time the view
			// enumerates FailingBarcodes.
			failingBarcodes = newNotification.BarcodeValidationResults
				.Where(c => !c.IsValid)
				.GroupBy(c => c.Validator.Symbology);
			RaisePropertyChanged(nameof(FailingBarcodes));

			base.OnRequestChanged(newNotification);
		}

		protected override void BeforeFinishInteraction(BarcodeWarningConfirmation request)
		{
			failingBarcodes = null;

			base.BeforeFinishInteraction(request);
		}
	}

	public class BarcodeWarningConfirmation : CancelableConfirmation
	{
		public IReadOnlyCollection<ValidationResult> BarcodeValidationResults { get; set; }
	}
}
