using TalbeRia.App.Infrastructure;
using TalbeRia.Infrastructure;
using TalbeRia.Shared;
using TalbeRia.Shared.Utils;
using Prism.Commands;
using Prism.Mvvm;
using Prism.Regions;
using System.Windows.Input;

namespace TalbeRia.App.ApplicationModule.ViewModels
{
    /// <summary>
    /// View model associated to <see cref="Views.GettingStartedView"/>
    /// for navigation purposes.
    /// </summary>
    public class GettingStartedViewModel : BindableBase, INavigationAware
    {
        #region Private members
        private IRegionManager regionManager;
        private IAppSettingsService appSettingsService;
        private IAppTracker appTracker;
        private ICommand openLinkCommand;
        private ICommand navigateToStartCommand;
        private NavigationParameters storedNavigationParameters;
        /// <summary>
        /// Mirrors the inverse of the stored ShowWelcomeScreen setting; true means the welcome
        /// screen is skipped on the next launch.
        /// </summary>
        private bool dontShow;
        #endregion

        #region Constructor
        /// <summary>
        /// Creates a new instance of <see cref="GettingStartedViewModel"/>
        /// </summary>
        /// <param name="regionManager">
        /// Region manager instance for navigation.
        /// </param>
        public GettingStartedViewModel(
            IRegionManager regionManager,
            IAppSettingsService appSettingsService,
            IAppTracker appTracker)
        {
            this.regionManager = regionManager;
            this.appSettingsService = appSettingsService;
            this.appTracker = appTracker;

            this.openLinkCommand = new DelegateCommand<string>(link => OSUtils.OpenInDefaultBrowser(link));
            this.navigateToStartCommand = new DelegateCommand(OnNavigateToStart);
        }
        #endregion

        #region Properties
        /// <summary>
        /// Gets a command that opens a Url in the system's default browser.
        /// </summary>
        public ICommand OpenLinkCommand
        {
            get { return this.openLinkCommand; }
        }

        /// <summary>
        /// Gets a command that navigates to the start view.
        /// </summary>
        public ICommand NavigateToStartCommand
        {
            get { return this.navigateToStartCommand; }
        }

        /// <summary>
        /// Gets a value that indicates if the welcome screen should not be shown next time the app is launched.
        /// </summary>
        public bool DontShow
        {
            get { return dontShow; }
            set
            {
                // Settings are written only when the value actually changes, so assigning the same
                // value does not trigger a save.
                if (this.SetProperty(ref dontShow, value, nameof(DontShow)))
                {
                    var current = this.appSettingsService.GetSettings();

                    // The builder copies every current setting and flips only the welcome flag, so
                    // the other stored settings survive the update.
                    var updated = new TalbeRia.Infrastructure.Model.ApplicationSettings.ApplicationSettingsBuilder()
                        .CopyFrom(current)
                        .SetShowWelcomeScreen(value == false)
                        .Build();

                    this.appSettingsService.UpdateSettings(updated);
                }
            }
        }
        #endregion

        #region Public members
        /// <inheritdoc />
        public void OnNavigatedTo(NavigationContext navigationContext)
        {
            this.appTracker.TrackScreenView(Analytics.Screen_Welcome);
            // Kept so the parameters this view was opened with can be passed on to the start view.
            this.storedNavigationParameters = navigationContext.Parameters;

            var settings = this.appSettingsService.GetSettings();
            // Assigning through the property runs the setter, which saves the settings again
            // whenever the loaded value differs from the field.
            this.DontShow = !settings.ShowWelcomeScreen;
        }


        /// <inheritdoc />
        public bool IsNavigationTarget(NavigationContext navigationContext)
        {
            // Always reuses this instance for any navigation request to this view.
            return true;
        }

        /// <inheritdoc />
        public void OnNavigatedFrom(NavigationContext navigationContext)
        {
        }
        #endregion

        #region Privates
        private void OnNavigateToStart()
        {
            // Falls back to empty parameters when none were stored or they were already used once.
            this.regionManager.RequestNavigate(
                RegionNames.MainRegion,
                ViewNames.StartView,
                this.storedNavigationParameters ?? new NavigationParameters());

            // Cleared after use so a second navigation does not resend stale parameters.
            this.storedNavigationParameters = null;
        }
        #endregion
    }
}
