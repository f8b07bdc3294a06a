/*
 * Turns the missing-printer warning's answer into a flag: declining the confirmation sets
 * CreatePreview to true, and confirming sets it to false.
 */
using TalbeRia.Shared;

namespace TalbeRia.Infrastructure.ViewModels
{
	public class MissingPrinterWarningViewModel : CancellableNotificationViewModelBase<MissingPrinterWarningConfirmation>
	{
		protected override void BeforeFinishInteraction(MissingPrinterWarningConfirmation request)
		{
			request.CreatePreview = !request.Confirmed;
		}
	}

	public class MissingPrinterWarningConfirmation : CancelableConfirmation
	{
		private bool createPreview;

		public bool CreatePreview
		{
			get => createPreview;
			set => createPreview = value;
		}
	}
}
