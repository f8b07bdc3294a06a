/*
 * Loads each settings tab from an incoming request and writes the tabs' edits back into it when
 * the dialog finishes. On a new request it collects the data contexts of the views in the
 * configuration tabs region, has each one read its values from the request, and activates the view
 * at the request's start index. Before the interaction finishes, the same collected tabs store
 * their values into the request. The tab array is the state shared by these two steps.
 */
using TalbeRia.Infrastructure.Model;
using TalbeRia.Shared;
using System.Linq;
using System.Windows;
using Prism.Regions;
using Prism.Interactivity.InteractionRequest;
using Prism.Events;
using TalbeRia.App.Infrastructure;

namespace TalbeRia.App.ApplicationModule.ViewModels
{
    /// <summary>
    /// ViewModel associated to <see cref="Views.ApplicationConfigurationDialog"/>.
    /// </summary>
    public class ApplicationConfigurationViewModel : NotificationViewModelBase<ApplicationSettingsInteractionRequest>
    {
        #region Private Members
        private IRegionManager regionManager;
        /// <summary>
        /// Set only in OnRequestChanged and null until then, which BeforeFinishInteraction checks
        /// for.
        /// </summary>
        private IApplicationSettingsInteractionRequestAware[] configurationTabs;
        #endregion

        #region Constructors
        /// <summary>
        /// Creates a new instance of <see cref="ApplicationConfigurationViewModel"/>.
        /// </summary>
        public ApplicationConfigurationViewModel(IRegionManager regionManager)
        {
            this.regionManager = regionManager;
        }
        #endregion

        #region Notification Overrides
        /// <inheritdoc />
        protected override void OnRequestChanged(ApplicationSettingsInteractionRequest newNotification)
        {
            // tabs from ApplictionModule.configure are in named region ConfigurationTabsRegion
            if (!regionManager.Regions.ContainsRegionWithName(ApplicationModule.ConfigurationTabsRegion))
            {
                // With no region there are no tabs to configure, and configurationTabs keeps
                // whatever value it already had.
                return;
            }

            IRegion tabsRegion = regionManager.Regions[ApplicationModule.ConfigurationTabsRegion];

            // Views whose data context does not implement the interface are dropped. The array is
            // kept so these same tabs receive StoreUserChanges later.
            this.configurationTabs = tabsRegion.Views
                .Cast<FrameworkElement>() // region views are FrameworkElements
                .Select(it => it.DataContext)
                .OfType<IApplicationSettingsInteractionRequestAware>() // datacontexts implementing
                .ToArray();

            // StartViewIndex indexes all region views, not this filtered array. For example, index
            // 2 activates the third view even if only two tabs were collected.
            foreach (var tab in configurationTabs)
            {
                tab.ConfigureFromRequest(newNotification);
            }

            // activate even if currently invisible
            tabsRegion.Activate(tabsRegion.Views.ElementAt((int)newNotification.StartViewIndex));
        }

        /// <inheritdoc />
        protected override void BeforeFinishInteraction(ApplicationSettingsInteractionRequest request)
        {
            if (this.configurationTabs == null)
            {
                // No request has configured tabs yet, so there is nothing to store.
                return;
            }

            foreach (var tab in configurationTabs)
            {
                // Each tab writes its edited values into the request object the dialog finishes
                // with.
                tab.StoreUserChanges(request);
            }
        }
        #endregion
    }
}
