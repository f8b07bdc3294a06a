using Prism.Regions;
using TalbeRia.Infrastructure.Model;
using TalbeRia.Shared;

namespace TalbeRia.Infrastructure.ViewModels
{
	public class ChangePrinterSettingsViewModel : NotificationViewModelBase<PrinterSelectInteraction>
	{
		public ChangePrinterSettingsViewModel(IRegionManager regionManager)
		{
			RegionManager = regionManager.CreateRegionManager();
		}

		/// <summary>
		/// The region manager of this picker's PrinterSettingsRegion: each picker has its own, so
		/// that the print preview's, the editor's and the settings' pickers can all be opened.
		/// </summary>
		public IRegionManager RegionManager { get; }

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
