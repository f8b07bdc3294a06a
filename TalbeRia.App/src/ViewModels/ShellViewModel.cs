/*
 * View model for the main window that turns application events into dialogs the view shows through
 * interaction requests. It subscribes to settings and admin-mode events at construction and opens
 * the settings dialog from the stored settings. When the user confirms, it saves changed settings
 * and offers a restart if the display language changed. An injected update service drives the
 * update flow: available updates prompt a download and downloaded ones prompt an install, while on
 * Windows 8 and later both go through a toast that opens the settings dialog on its updates view.
 */
using TalbeRia.App.ApplicationModule;
using TalbeRia.App.Model;
using TalbeRia.App.Properties;
using TalbeRia.Infrastructure;
using TalbeRia.Infrastructure.Events;
using TalbeRia.Infrastructure.Model;
using Unity;
using Prism.Commands;
using Prism.Events;
using Prism.Interactivity.InteractionRequest;
using Prism.Mvvm;
using System;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;

namespace TalbeRia.App.ViewModels
{
    public class ShellViewModel : BindableBase
    {
        private IAppSettingsService m_settingsService;
        private DelegateCommand m_adminModeCmd;
        private ApplicationContext m_appContext;
        /// <summary>
        /// These requests are raised here and displayed by the view; each Raise passes a callback
        /// that runs when the interaction completes.
        /// </summary>
        private readonly InteractionRequest<ApplicationSettingsInteractionRequest> m_appSettingsRequest;
        private readonly InteractionRequest<Confirmation> m_appRestartRequest;

        private readonly IEventAggregator m_eventAggregator;
        private IAppTracker m_appTracker;
        private IUpdateService m_updateService;

        private readonly InteractionRequest<Confirmation> m_installUpdatesRequest 
            = new InteractionRequest<Confirmation>();
        private readonly InteractionRequest<Confirmation> m_installUpdatesToastRequest 
            = new InteractionRequest<Confirmation>();

        /// <summary>
        /// The update service is not a constructor parameter; Unity sets it afterwards through the
        /// Dependency property below.
        /// </summary>
        public ShellViewModel(ApplicationContext ctx, IAppSettingsService settingsService, IEventAggregator eventAggregator, IAppTracker appTracker)
        {
            m_appContext = ctx;
            m_eventAggregator = eventAggregator;
            m_appTracker = appTracker;
            m_settingsService = settingsService;
            m_adminModeCmd = new DelegateCommand(OnAdminModeClicked);
            m_appSettingsRequest = new InteractionRequest<ApplicationSettingsInteractionRequest>();
            m_appRestartRequest = new InteractionRequest<Confirmation>();

            m_eventAggregator.GetEvent<ChangeApplicationSettingsRequest>().Subscribe(OnApplicationSettingsRequestChanged);
            m_eventAggregator.GetEvent<ApplicationSettingsUpdatedEvent>().Subscribe(OnApplicationSettingsChanged);
            m_eventAggregator.GetEvent<AdminModeChanged>().Subscribe(OnAdminModeChanged);
        }

        public IInteractionRequest ApplicationSettingsRequest
        {
            get { return m_appSettingsRequest; }
        }

        public IInteractionRequest ApplicationRestartRequest
        {
            get { return m_appRestartRequest; }
        }

        public ICommand AdminModeCommand
        {
            get { return m_adminModeCmd; }
        }

        /// <summary>
        /// Read live from the application context; bindings only refresh when an AdminModeChanged
        /// event triggers OnAdminModeChanged.
        /// </summary>
        public bool IsAdminMode
        {
            get { return m_appContext.AdminMode; }
        }

        /// <summary>
        /// Shared by the event subscription and both update toasts. A null request is replaced by
        /// one built from the stored settings, and the dialog-open tracking call comes before the
        /// dialog is shown.
        /// </summary>
        private void OnApplicationSettingsRequestChanged(ApplicationSettingsInteractionRequest c)
        {
            // Creates an application settings instance from the current settings if null
            if(c == null)
            {
                c = CreateApplicationSettings();
            }

            m_appTracker.TrackEvent("Settings", "Dialog", "Open");
            m_appSettingsRequest.Raise(c, OnAppSettingsInteractionCompleted);
        }

        private void OnApplicationSettingsChanged(IApplicationSettings c)
        {
            m_appTracker.TrackEvent("Settings", "Dialog","Apply");
        }

        /// <summary>
        /// Raises the change notification so bindings re-read IsAdminMode; the event's value itself
        /// is not used.
        /// </summary>
        private void OnAdminModeChanged(bool c)
        {
            RaisePropertyChanged("IsAdminMode");
        }

        /// <summary>
        /// Builds a dialog request whose values come from the current stored settings; the
        /// builder's result is cast with as to the request type.
        /// </summary>
        private ApplicationSettingsInteractionRequest CreateApplicationSettings()
        {
            var builder = new ApplicationSettingsInteractionRequest.ApplicationSettingsInteractionRequestBuilder("TalbeRia");
            builder.CopyFrom(m_settingsService.GetSettings());
            return builder.Build() as ApplicationSettingsInteractionRequest;
        }

        private void NotifyApplicationRestartRequired()
        {
            var confirmation = new Confirmation
            {
                Title = Resources.AppRestartDialog_Title,
                Content = Resources.AppRestartDialog_Message
            };

            // The new process is started before shutdown so the application comes back with the
            // changed language; declining leaves the running instance as it is.
            m_appRestartRequest.Raise(confirmation, callback =>
            {
                if (callback.Confirmed)
                {
                    Process.Start(Application.ResourceAssembly.Location);
                    Application.Current.Shutdown();
                }
            });
        }

        [Dependency]
        public IUpdateService UpdateService
        {
            get { return m_updateService;  }
            // Each assignment first detaches the handlers from the previous service, so replacing
            // the service does not leave events wired to it or handled twice.
            set
            {
                if (m_updateService != null)
                {
                    m_updateService.UpdatesAvailable -= OnUpdatesAvailable;
                    m_updateService.UpdatesDownloaded -= OnUpdatesDownloaded;
                }
                m_updateService = value;
                if (m_updateService != null)
                {
                    m_updateService.UpdatesAvailable += OnUpdatesAvailable;

                    m_updateService.UpdatesDownloaded += OnUpdatesDownloaded;

                    // Updates found before injection would have no listener, so they are replayed
                    // once the dispatcher is idle and the shell is up. Updates already downloaded
                    // go to the downloaded handler, any others to the available one.
                    if (m_updateService.AvailableUpdates != null && m_updateService.AvailableUpdates.Any())
                    {
                        // Computed once at injection time: only when every update is downloaded
                        // does the replay go to the downloaded handler. With three updates of
                        // which two are downloaded, All is false and OnUpdatesAvailable runs.
                        bool downloaded = m_updateService.AvailableUpdates.All(u => u.IsDownloaded);
                        // CurrentDispatcher is the dispatcher of the thread running this setter.
                        Dispatcher.CurrentDispatcher.BeginInvoke(new Action(() =>
                        {
                            if (downloaded)
                                OnUpdatesDownloaded(m_updateService.AvailableUpdates);
                            else
                                OnUpdatesAvailable(m_updateService.AvailableUpdates);
                        }), DispatcherPriority.ApplicationIdle);
                    }
                }
            }
        }

        public IInteractionRequest InstallUpdatesRequest
        {
            get { return m_installUpdatesRequest; }
        }

        public IInteractionRequest InstallUpdatesToastRequest
        {
            get { return m_installUpdatesToastRequest; }
        }

        /// <summary>
        /// Older Windows gets a plain confirmation that starts the download directly. Newer Windows
        /// gets a toast whose confirmation opens the settings dialog on its updates view instead of
        /// downloading here.
        /// </summary>
        private void OnUpdatesAvailable(TalbeRia.Infrastructure.Updates.Update[] updates)
        {
            // Notification API is only available on Windows 8+
            if (Environment.OSVersion.Version >= Bootstrapper.Windows8Version)
            {
                var confirmation = new Confirmation
                {
                    Title = Resources.WhatsNewDialog_Title,
                    Content = Resources.ToastNotificationInstallConfirmation
                };
                m_installUpdatesToastRequest.Raise(confirmation, res =>
                {
                    if (res.Confirmed)
                    {
                        var settingsReq = CreateApplicationSettings();
                        settingsReq.StartViewIndex = ApplicationSettingsInteractionRequest.UpdatesViewIndex;
                        OnApplicationSettingsRequestChanged(settingsReq);
                    }
                });
            }
            else
            {
                var confirmation = new Confirmation
                {
                    Title = Resources.WhatsNewDialog_Title,
                    Content = Resources.InstallConfirmation
                };
                m_installUpdatesRequest.Raise(confirmation, res =>
                {
                    if (res.Confirmed)
                    {
                        m_updateService.DownloadUpdates(updates);
                    }
                });
            }
        }
        
        /// <summary>
        /// Same split as OnUpdatesAvailable, but decided by a major version above 7, and here the
        /// plain confirmation installs the downloaded updates.
        /// </summary>
        private void OnUpdatesDownloaded(TalbeRia.Infrastructure.Updates.Update[] updates)
        {
            if (Environment.OSVersion.Version.Major > 7) // Notification API is only available on Windows 8+
            {
                var confirmation = new Confirmation
                {
                    Title = Resources.WhatsNewDialog_Title,
                    Content = Resources.ToastNotificationRestartConfirmation
                };
                m_installUpdatesToastRequest.Raise(confirmation, res =>
                {
                    if (res.Confirmed)
                    {
                        var settingsReq = CreateApplicationSettings();
                        settingsReq.StartViewIndex = ApplicationSettingsInteractionRequest.UpdatesViewIndex;
                        OnApplicationSettingsRequestChanged(settingsReq);
                    }
                });
            }
            else
            {
                var confirmation = new Confirmation
                {
                    Title = Resources.WhatsNewDialog_Title,
                    Content = Resources.RestartConfirmation
                };
                m_installUpdatesRequest.Raise(confirmation, res =>
                {
                    if (res.Confirmed)
                    {
                        m_updateService.InstallUpdates(updates);
                    }
                });
            }
        }

        private void OnAdminModeClicked()
        {
            // toggle the state
            m_appContext.SetAdminMode(!m_appContext.AdminMode);
        }

        /// <summary>
        /// Runs when the settings dialog closes. Nothing is saved unless the user confirmed and the
        /// rebuilt settings differ from the stored ones, and only a changed display language
        /// prompts for a restart.
        /// </summary>
        private void OnAppSettingsInteractionCompleted(ApplicationSettingsInteractionRequest c)
        {
            if(c.Confirmed)
            {
                var oldSettings = m_settingsService.GetSettings();
                // A fresh ApplicationSettings is built from the dialog's values so it can be
                // compared with, and stored in place of, the old settings.
                var newSettings = new ApplicationSettings.ApplicationSettingsBuilder().CopyFrom(c).Build();

                if(!newSettings.Equals(oldSettings))
                {
                    m_settingsService.UpdateSettings(newSettings);

                    // oldSettings was read before UpdateSettings, so this compares against the
                    // values from before the save.
                    if(oldSettings.DisplayLanguage != newSettings.DisplayLanguage)
                    {
                        NotifyApplicationRestartRequired();
                    }
                }
            }
        }
    }
}
