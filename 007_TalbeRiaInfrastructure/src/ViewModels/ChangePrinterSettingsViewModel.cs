using TalbeRia.Infrastructure.Model;
using TalbeRia.Shared;

namespace TalbeRia.Infrastructure.ViewModels
{
	public class ChangePrinterSettingsViewModel : NotificationViewModelBase<PrinterSelectInteraction>
	{
		/// <summary>
		/// The request itself is exposed as the settings context, so the notification is raised
		/// whenever a new request arrives.
		/// </summary>
		public IPrinterSettingsContext SettingsRequest => request;

		protected override void OnRequestChanged(PrinterSelectInteraction newNotification)
		{
			RaisePropertyChanged("SettingsRequest");
		}
	}
}
