/*
 * Drives the start screen by exposing commands that navigate the main region to the label
 * creation, library and wizards views, publish a settings request, open links in the default
 * browser, and start single wizards resolved from the Unity container. Each arrival through Prism
 * navigation records the current journal entry and tracks the screen view. It also raises an error
 * dialog for any exception passed in the navigation parameters, warns when the printer check finds
 * none, and shows the update dialog while the HasAppLaunchFirstTime setting is set. A subscription
 * to the main window state event resizes the cards when the split window opens or closes.
 */
using TalbeRia.App.Model;
using TalbeRia.App.Properties;
using TalbeRia.Infrastructure;
using TalbeRia.Infrastructure.Events;
using TalbeRia.PipeWizard;
using Unity;
using Prism.Commands;
using Prism.Events;
using Prism.Interactivity.InteractionRequest;
using Prism.Mvvm;
using Prism.Regions;
using System.Linq;
using System.Windows.Input;
using static TalbeRia.Shared.RegionNames;
using static TalbeRia.Shared.ViewNames;
using static TalbeRia.Shared.Utils.OSUtils;


namespace TalbeRia.App.ApplicationModule.ViewModels
{
    /// <summary>
    /// IsNavigationTarget returns true, so Prism reuses this instance for later navigations to the
    /// start view and OnNavigatedTo runs again on each one.
    /// </summary>
    public class StartViewModel : BindableBase,INavigationAware
    {
        private ICommand _startNewLabelCommand;
        private ICommand _loadLibraryCommand;
        private ICommand _labelWizardCommand;
        private ICommand _changeAppSettingsCommand;
        private ICommand _openLinkCommand;
        private InteractionRequest<Notification> _errorNotificationRequest;
        private IRegionManager _regionManager;
        private IAppSettingsService _appSettingsService;
        private IPrinterManagementService _printerManagementService;
        private IEventAggregator _eventAggregator;
        private IAppTracker _appTracker;
        /// <summary>
        /// Holds the journal entry captured in OnNavigatedTo. It is null until the first arrival
        /// and is forwarded to the label creation view as its PreviousView parameter.
        /// </summary>
        private IRegionNavigationJournalEntry _previousView;
        private InteractionRequest<Notification> _showAppVersionChangeLogInteractionRequest;
        private IxtaVexWizard[] _labelWizards;
        private DelegateCommand<IxtaVexWizard> _startWizardCommand;
        private double _cardHeight;
        private double _cardWidth;
        /// <summary>
        /// Backs GenericLable, PipeLable and GhsLable. The constructor sets each one, and each can
        /// be null when no wizard of that type is registered.
        /// </summary>
        private IxtaVexWizard _gn;
        private IxtaVexWizard _pp;
        private IxtaVexWizard _sd;

        public StartViewModel(IRegionManager regionManager,
              IAppSettingsService settingsService,
              IPrinterManagementService printService,
              IEventAggregator eventAggregator,
              IAppTracker appTracker,
              IUnityContainer container)
        {
            _startNewLabelCommand = new DelegateCommand(OnStartNewLabelSelected);
            _loadLibraryCommand = new DelegateCommand(OnLoadLibrarySelected);
            _labelWizardCommand = new DelegateCommand(OnWizardSelected);
            _changeAppSettingsCommand = new DelegateCommand(OnAppSettingsSelected);
            // The command parameter is the link string, which goes straight to
            // OpenInDefaultBrowser.
            _openLinkCommand = new DelegateCommand<string>((c) => OpenInDefaultBrowser(c));   
            _errorNotificationRequest = new InteractionRequest<Notification>();

            // These starting sizes match the values IsSplitWindowOpen uses when the split window
            // is closed.
            CardHeight = 200d;
            CardWidth = 280d;

            _regionManager = regionManager;
            _appSettingsService = settingsService;
            _printerManagementService = printService;
            _eventAggregator = eventAggregator;
            _appTracker = appTracker;

            // register wizards
            _labelWizards = container.ResolveAll<IxtaVexWizard>().ToArray();
            // Each slot takes the first registered wizard of that concrete type. FirstOrDefault
            // leaves the slot null when no match exists.
            PipeLable = _labelWizards.FirstOrDefault(x => x is TalbeRia.PipeWizard.PipeWizard);
            GenericLable = _labelWizards.FirstOrDefault(x => x is TalbeRia.GenericLabelWizard.GenericLabelWizard);
            GhsLable = _labelWizards.FirstOrDefault(x => x is TalbeRia.GHSWizard.GHSWizard);
            _startWizardCommand = new DelegateCommand<IxtaVexWizard>(StartWizard);

            // for showing recent version changes on app launch

            _showAppVersionChangeLogInteractionRequest = new InteractionRequest<Notification>();

            // Every MainWindowStateChangeEvent publication resizes the cards through
            // IsSplitWindowOpen.
            _eventAggregator.GetEvent<MainWindowStateChangeEvent>()
                .Subscribe(IsSplitWindowOpen);

        }

        public ICommand StartNewLabelCommand 
        {
            get {return _startNewLabelCommand;}
        }

        public ICommand LoadLibraryCommand
        {
            get { return _loadLibraryCommand; }
        }

        public ICommand LabelWizardCommand
        {
            get { return _labelWizardCommand; }
        }       

        public ICommand ChangeAppSettingsCommand 
        {
            get { return _changeAppSettingsCommand; }
        }

        public ICommand OpenLinkCommand 
        {
            get { return _openLinkCommand; }
        }

        public IInteractionRequest ErrorNotificationRequest 
        {
            get { return _errorNotificationRequest; }
        }

        public IInteractionRequest ShowAppVersionChangeLogInteraction 
        {
            get { return _showAppVersionChangeLogInteractionRequest; }
        }
       
        public IxtaVexWizard[] LabelWizards 
        {
            get { return _labelWizards; }
        }

        public ICommand StartWizardCommand 
        {
            get { return _startWizardCommand; }
        }

        public IxtaVexWizard GenericLable
        {
            get { return _gn; }
            set
            {
                _gn = value;
            }
        }

        public IxtaVexWizard PipeLable
        {
            get { return _pp; }
            set
            {
                _pp = value;
            }
        }
        
        public IxtaVexWizard GhsLable
        {
            get { return _sd; }
            set
            {
                _sd = value;
            }
        }

        public double CardHeight 
        {
            get { return _cardHeight; }
            set { SetProperty(ref _cardHeight, value); }
        }

        public double CardWidth 
        {
            get { return _cardWidth; }
            set { SetProperty(ref _cardWidth, value); }
        }

        /// <summary>
        /// True selects the larger 250 by 350 card, and false restores 200 by 280. SetProperty
        /// raises PropertyChanged only when a value actually changes.
        /// </summary>
        private void IsSplitWindowOpen(bool obj)
        {
            CardHeight = obj ? 250 : 200;
            CardWidth = obj ? 350 : 280;
        }

        /// <summary>
        /// The command parameter is the wizard bound in the view, and its Start receives the main
        /// region name.
        /// </summary>
        private void StartWizard(IxtaVexWizard c) 
        {
            c.Start(MainRegion);
        }

        private void OnStartNewLabelSelected()
        {
            var parameters = new NavigationParameters();
            // The label creation view receives the journal entry that was current when this view
            // was last shown.
            parameters.Add("PreviousView", _previousView);
            _regionManager.RequestNavigate(MainRegion, CreateLabelView,parameters);
        }

        private void OnLoadLibrarySelected()
        {
            _regionManager.RequestNavigate(MainRegion, LibraryView,
                new NavigationParameters());
        }

        private void OnWizardSelected()
        {
            _regionManager.RequestNavigate(MainRegion, WizardsView,
                new NavigationParameters());
        }
      
        private void OnAppSettingsSelected()
        {
            // The event is published with a null payload, so the event itself serves as the
            // request.
            _eventAggregator.GetEvent<ChangeApplicationSettingsRequest>()
                .Publish(null);
        }

        //
        // Summary:
        //     Called when the implementer has been navigated to.
        //
        // Parameters:
        //   navigationContext:
        //     The navigation context.
        public void OnNavigatedTo(NavigationContext navigationContext)
        {
            // This value is overwritten on every arrival, so OnStartNewLabelSelected always
            // forwards the latest entry.
            _previousView = navigationContext.NavigationService.Journal.CurrentEntry;
            _appTracker.TrackScreenView(StartView);

            // The as-cast yields null when the parameter is null or not an Exception, and in that
            // case no error dialog is raised.
            var e = navigationContext.Parameters[NavPayload.NotificationException] as System.Exception;
            if (e != null)
            {
                _errorNotificationRequest.Raise(new Notification
                {
                    Title = Resources.AppErrorDialog_Title,
                    Content = e.Message
                });
            }

            // The printer check runs on every arrival, and a count of zero raises the printer
            // error notification. This can happen in the same visit as the exception dialog above.
            if (_printerManagementService.CheckForPrinters().Result.Count == 0)
            {
                _errorNotificationRequest.Raise(new Notification 
                {
                    Title = Resources.PrinterErrorDialog_Title,
                    Content = Resources.StartView_NoPrinterMessage
                });
            }

            //show version change log on app update
            if (Settings.Default.HasAppLaunchFirstTime)
            {
                var appUpdateNotification = new Confirmation 
                {
                    Title = Resources.AppUpdate_Title,
                    Content = Resources.AppRestartDialog_Message
                };

                // The flag is cleared and saved before the dialog is raised, so later arrivals and
                // later launches skip this block until the setting is set again.
                Settings.Default.HasAppLaunchFirstTime = false;
                Settings.Default.Save();
                _showAppVersionChangeLogInteractionRequest.Raise(appUpdateNotification);
            }
        }

        //
        // Summary:
        //     Called to determine of this instance can handle the navigation request.
        //
        // Parameters:
        //   navigationContext:
        //     The navigation context.
        //
        // Returns:
        //     A System.Boolean value indicating whether this instance can handle the navigation
        //     request.
        public bool IsNavigationTarget(NavigationContext navigationContext)
        {
            // Returning true means the existing instance handles every navigation request to this
            // view instead of Prism creating a new one.
            return true;
        }

        //
        // Summary:
        //     Called when the implementer is being navigated away from.
        //
        // Parameters:
        //   navigationContext:
        //     The navigation context.
        public void OnNavigatedFrom(NavigationContext navigationContext)
        {

        }

    }
}
