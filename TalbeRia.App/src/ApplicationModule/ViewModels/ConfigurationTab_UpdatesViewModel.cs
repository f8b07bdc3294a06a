using log4net;
using System;
using System.Reflection;
using System.Windows.Input;
using Prism.Mvvm;
using Prism.Interactivity.InteractionRequest;
using Prism.Commands;
using Unity;
using System.Linq;
using Prism.Events;
using MSINet;
using TalbeRia.Infrastructure.Library;
using TalbeRia.Infrastructure;
using TalbeRia.Infrastructure.Updates;
using TalbeRia.App.Properties;

namespace TalbeRia.App.ApplicationModule.ViewModels
{
    public class ConfigurationTab_UpdatesViewModel : BindableBase, IApplicationSettingsInteractionRequestAware
    {
        #region Fields
        private bool _installerMode;
        private bool _autoCheckForUpdates;
        private bool _noUpdates;
        bool _isAdministrator;
        int _downloadProgress;
        Version _applicationVersion;
        Version _libraryVersion;
        DateTime? _applicationInstallDate;
        DateTime? _libraryInstallDate;
        DelegateCommand _checkForUpdatesCommand;
        DelegateCommand _installUpdatesCommand;
        DelegateCommand _downloadUpdatesCommand;
        DelegateCommand _openChangeLog;
        DelegateCommand<string> _toggleDailyUpdates;
        IUpdateService _updateService;
        IUpdateChecker[] _updateCheckers;
        IUpdateChecker _selectedUpdateChecker;
        UpdateServiceStatus _prevStatus;
        string _selectedChannel;
        InteractionRequest<Notification> _showAppVersionChangeLogInteraction;
        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the 
        /// <see cref="TalbeRia.App.ApplicationModule.ViewModels.ConfigurationTab_UpdatesViewModel"/> class.
        /// </summary>
        public ConfigurationTab_UpdatesViewModel(
            IUpdateService updateService,
            IUnityContainer container,
            ApplicationContext ctx,
            IEventAggregator eventAggregator)
        {
            _isAdministrator = ctx.AdminMode;
            eventAggregator.GetEvent<AdminModeChanged>().Subscribe(OnAdminModeChangedCommand);
            _updateService = updateService;
            _updateService.UpdatesDownloadProgressChanged += _updateService_UpdatesDownloadProgressChanged;
            _updateService.StatusChanged += _updateService_StatusChanged;
            // Checking is allowed only while the service is idle; ObservesProperty re-evaluates it
            // when Status change notifications reach this view model.
            _checkForUpdatesCommand = new DelegateCommand(OnCheckForUpdates, () => Status == UpdateServiceStatus.Idle);
            _checkForUpdatesCommand.ObservesProperty(() => Status);
            // Install and download are both gated on Idle plus the state of AvailableUpdates; they
            // are re-evaluated from the notifications raised in the status handler.
            _installUpdatesCommand = new DelegateCommand(OnInstallUpdates, () => UpdatesReadyToInstall);
            _installUpdatesCommand.ObservesProperty(() => UpdatesReadyToInstall);
            _downloadUpdatesCommand = new DelegateCommand(OnDownloadUpdates, () => UpdatesReadyToDownload);
            _downloadUpdatesCommand.ObservesProperty(() => UpdatesReadyToDownload);
            // Every registered IUpdateChecker is offered; the order here decides which one
            // AutoCheckForUpdates picks by default.
            _updateCheckers = container.ResolveAll(typeof(IUpdateChecker)).Cast<IUpdateChecker>().ToArray();
            // Switching channel is limited to administrators; the flag is refreshed through the
            // AdminModeChanged event.
            _toggleDailyUpdates = new DelegateCommand<string>(OnToggleDailyUpdates, _ => _isAdministrator);
            _openChangeLog = new DelegateCommand(OnOpenewVersionChangeLog);
            _showAppVersionChangeLogInteraction = new InteractionRequest<Notification>();
        }
        #endregion

        #region Properties
        public static string DailyChannelName => "daily";

        /// <summary>
        /// Gets the interaction request for displaying a confirmation message.
        /// </summary>
        /// <value>The interaction request.</value>
        public IInteractionRequest ShowAppVersionChangeLogInteraction => _showAppVersionChangeLogInteraction;
        /// <summary>
        /// Gets the show updates log command.
        /// </summary>
        /// <value>The show updates log command.</value>
        public ICommand OpenVersionChangeLogCommand => _openChangeLog;
        /// <summary>
        /// Gets the check for updates command.
        /// </summary>
        /// <value>The check for updates command.</value>
        public ICommand CheckForUpdatesCommand => _checkForUpdatesCommand;
        /// <summary>
        /// Gets the install updates command.
        /// </summary>
        /// <value>The install updates command.</value>
        public ICommand InstallUpdatesCommand => _installUpdatesCommand;
        /// <summary>
        /// Gets the download updates command.
        /// </summary>
        /// <value>The download updates command.</value>
        public ICommand DownloadUpdatesCommand => _downloadUpdatesCommand;
        /// <summary>
        /// Gets the toggle update channel command.
        /// </summary>
        /// <value>The toggle update channel command.</value>
        public ICommand ToggleDailyUpdates => _toggleDailyUpdates;
        /// <summary>
        /// Gets the application version.
        /// </summary>
        /// <value>The application version.</value>
        public Version ApplicationVersion
        {
            get => _applicationVersion;
            private set => SetProperty(ref _applicationVersion, value, nameof(ApplicationVersion));
        }
        /// <summary>
        /// Gets the date of application installation.
        /// </summary>
        /// <value>The date of application installation.</value>
        public DateTime? ApplicationInstallDate
        {
            get => _applicationInstallDate;
            private set => SetProperty(ref _applicationInstallDate, value, nameof(ApplicationInstallDate));
        }
        /// <summary>
        /// Gets the library version.
        /// </summary>
        /// <value>The library version.</value>
        public Version LibraryVersion
        {
            get => _libraryVersion;
            private set => SetProperty(ref _libraryVersion, value, nameof(LibraryVersion));
        }
        /// <summary>
        /// Gets the date of library installation.
        /// </summary>
        /// <value>The date of library installation.</value>
        public DateTime? LibraryInstallDate
        {
            get => _libraryInstallDate;
            private set => SetProperty(ref _libraryInstallDate, value, nameof(LibraryInstallDate));
        }
        /// <summary>
        /// Gets a value indicating whether library is installed.
        /// </summary>
        /// <value><c>true</c> if library is installed; otherwise, <c>false</c>.</value>
        public bool IsLibraryInstalled
        {
            get => _installerMode;
            private set => SetProperty(ref _installerMode, value, nameof(IsLibraryInstalled));
        }
        /// <summary>
        /// Gets the update process progress.
        /// </summary>
        /// <value>The update process progress.</value>
        public int DownloadProgress
        {
            get => _downloadProgress;
            private set => SetProperty(ref _downloadProgress, value, nameof(DownloadProgress));
        }
        /// <summary>
        /// Gets or sets a value whether to check for application updates at startup.
        /// </summary>
        /// <value><c>true</c> if check for updates is automatic; otherwise, <c>false</c>.</value>
        public bool AutoCheckForUpdates
        {
            get => _autoCheckForUpdates;
            set
            {
                // Turning automatic checks on always resets the checker to the first registered
                // one, so it throws if no IUpdateChecker is registered; turning it off keeps the
                // current selection.
                if (SetProperty(ref _autoCheckForUpdates, value, nameof(AutoCheckForUpdates)) && value)
                    SelectedUpdateChecker = AvailableUpdateCheckers.First();
            }
        }
        /// <summary>
        /// Gets the updates service status.
        /// </summary>
        /// <value>The updates service status.</value>
        public UpdateServiceStatus Status => _updateService.Status;
        /// <summary>
        /// Gets a value indicating whether are no new updates are found.
        /// </summary>
        /// <value><c>true</c> if no updates not exits; otherwise, <c>false</c>.</value>
        public bool NoUpdates
        {
            get => _noUpdates;
            private set => SetProperty(ref _noUpdates, value, nameof(NoUpdates));
        }
        /// <summary>
        /// Gets a value indicating whether available updates should be downloaded.
        /// </summary>
        /// <value><c>true</c> if available updates can be downloaded; otherwise, <c>false</c>.</value>
        public bool UpdatesReadyToDownload
            => _updateService.Status == UpdateServiceStatus.Idle &&
               _updateService.AvailableUpdates != null &&
               _updateService.AvailableUpdates.Any() &&
               _updateService.AvailableUpdates.All(c => !c.IsDownloaded);
        /// <summary>
        /// Gets a value indicating whether available updates can be installed.
        /// </summary>
        /// <value><c>true</c> if available updates can be installed; otherwise, <c>false</c>.</value>
        public bool UpdatesReadyToInstall
            => _updateService.Status == UpdateServiceStatus.Idle &&
               _updateService.AvailableUpdates != null && 
               _updateService.AvailableUpdates.Any() && 
               _updateService.AvailableUpdates.Any(c => c.IsDownloaded);
        /// <summary>
        /// Gets the available updates if any.
        /// </summary>
        /// <value>The available updates if any.</value>
        public Update[] AvailableUpdates => _updateService.AvailableUpdates;
        /// <summary>
        /// Gets the available update checkers.
        /// </summary>
        /// <value>The available update checkers.</value>
        public IUpdateChecker[] AvailableUpdateCheckers => _updateCheckers;
        /// <summary>
        /// Gets or sets a selected update checker.
        /// </summary>
        /// <value>The selected update checker.</value>
        public IUpdateChecker SelectedUpdateChecker
        {
            get => _selectedUpdateChecker;
            set => SetProperty(ref _selectedUpdateChecker, value, nameof(SelectedUpdateChecker));
        }
        /// <summary>
        /// Gets or sets selected channel.
        /// </summary>
        /// <value>The selected channel.</value>
        public string SelectedUpdateChannel
        {
            get => _selectedChannel;
            set => SetProperty(ref _selectedChannel, value, nameof(SelectedUpdateChannel));
        }
        #endregion

        #region Methods
        /// <summary>
        /// Configures the UI controls using selected ApplicationSettings request.
        /// </summary>
        /// <param name="request">The request.</param>
        public void ConfigureFromRequest(ApplicationSettingsInteractionRequest request)
        {
            // The request stores the checker by its type name; an unknown or null name matches
            // nothing and so turns automatic checks off. Two registered checkers of the same type
            // name make SingleOrDefault throw.
            var checker = _updateCheckers.SingleOrDefault(c => c.GetType().Name == request.UpdateChecker);
            // Order matters: setting AutoCheckForUpdates to true first selects the first checker,
            // and the next line then overwrites that with the stored one.
            AutoCheckForUpdates = checker != null;
            SelectedUpdateChecker = checker;
            NoUpdates = false;
            // Versions are read only on the first call; later calls reuse the cached values, so an
            // install made while the program runs is not shown until a new instance is created.
            if (_applicationVersion == null)
            {
                var appProduct = (from i in InstalledProduct.EnumerateInstalledProducts()
                                  where i.ProductName == "TalbeRia"
                                  select i).SingleOrDefault();
                // When no installed product of that name is found, the running assembly's version
                // is shown and the install date stays null. More than one match makes
                // SingleOrDefault throw.
                ApplicationVersion = appProduct?.Version ?? Assembly.GetExecutingAssembly().GetName().Version;
                ApplicationInstallDate = appProduct?.InstallDate;
            }
            if (_libraryVersion == null)
            {
                var libProduct = TalbeRiaLibrary.GetInstalledLibrary();
                // A missing library leaves version and date null and marks the library as not
                // installed.
                IsLibraryInstalled = libProduct != null;
                LibraryVersion = libProduct?.Version;
                LibraryInstallDate = libProduct?.InstallDate;
            }
            // A request with no stored channel falls back to this fixed default channel name.
            SelectedUpdateChannel = request.UpdateChannel ?? "Release 24 Q3";
        }
        /// <summary>
        /// Accepts the user changes to the ApplicationSettings request.
        /// </summary>
        /// <param name="request">The request.</param>
        public void StoreUserChanges(ApplicationSettingsInteractionRequest request)
        {
            // With automatic checks off, null is stored, which the next ConfigureFromRequest reads
            // back as automatic checks disabled.
            request.UpdateChecker = AutoCheckForUpdates ? SelectedUpdateChecker?.GetType().Name : null;
            request.UpdateChannel = SelectedUpdateChannel;
        }
        /// <summary>
        /// Called when the check for updates command is invoked.
        /// </summary>
        void OnCheckForUpdates() => _updateService.CheckForUpdates();
        /// <summary>
        /// Called when download updates command is invoked.
        /// </summary>
        void OnDownloadUpdates() => _updateService.DownloadUpdates(AvailableUpdates);
        /// <summary>
        /// Called when install updates command is invoked.
        /// </summary>
        void OnInstallUpdates() => _updateService.InstallUpdates(AvailableUpdates.Where(c => c.IsDownloaded).ToArray());
        /// <summary>
        /// The service reports progress as an integer that is passed through unchanged.
        /// </summary>
        private void _updateService_UpdatesDownloadProgressChanged(int obj) => DownloadProgress = obj;
        private void _updateService_StatusChanged(UpdateServiceStatus obj)
        {
            // These getters read the update service directly and hold no backing field, so the
            // view learns of their change only through these explicit notifications.
            RaisePropertyChanged(nameof(Status));
            RaisePropertyChanged(nameof(UpdatesReadyToInstall));
            RaisePropertyChanged(nameof(UpdatesReadyToDownload));
            RaisePropertyChanged(nameof(AvailableUpdates));
            RaisePropertyChanged(nameof(NoUpdates));
            // Computed before _prevStatus is overwritten below, so a finished check (Checking to
            // Idle) with no updates found is the only transition that sets this true; any other
            // transition clears it.
            NoUpdates = _prevStatus == UpdateServiceStatus.Checking && obj == UpdateServiceStatus.Idle && AvailableUpdates == null;
            _prevStatus = obj;
        }
        /// <summary>
        /// Handles the change of AdminMode
        /// </summary>
        /// <param name="c">The new admin mode.</param>
        void OnAdminModeChangedCommand(bool c) { _isAdministrator = c; _toggleDailyUpdates.RaiseCanExecuteChanged(); }

        /// <summary>
        /// The channel is stored for saving, applied to the service, and then a check is started
        /// right away on the new channel.
        /// </summary>
        void OnToggleDailyUpdates(string channelName)
        {
            SelectedUpdateChannel = channelName;
            _updateService.SwitchChannel(UpdateService.GetUpdateChannel(SelectedUpdateChannel));
            // This calls the handler directly, so it skips the command's Idle check and can start
            // a check while the service is busy.
            OnCheckForUpdates();
        }

        void OnOpenewVersionChangeLog()
        {
            Notification notification = new Confirmation
            {
                Title = "Changes to this version",
                Content = Resources.AppRestartDialog_Message,
            };
            _showAppVersionChangeLogInteraction.Raise(notification);
        }
        #endregion
    }
}
