using TalbeRia.Infrastructure.Events;
using TalbeRia.Infrastructure.Model;

using Unity;

using Prism.Events;

using System;
using System.IO;

namespace TalbeRia.Infrastructure
{
    /// <summary>
    /// Represents the app folder structure that's expected on the local machine.
    /// </summary>
    public class ApplicationDirectories
    {
        /// <summary>
        /// Backing field for SavedLabels, despite its name.
        /// </summary>
        private string _samplesLocation;
        private Action<string> _savedLabelsChanged;

        /// <summary>
        /// Gets the local application data folder path.
        /// </summary>
        /// <value>The local application data folder path.</value>
        public static string AppDataLocal { get; private set; }

        /// <summary>
        /// Gets the roaming application data folder path.
        /// </summary>
        /// <value>The roaming application data folder path.</value>
        public static string AppDataRoaming { get; private set; }

        /// <summary>
        /// Gets the common application data folder path.
        /// </summary>
        /// <value>The common application data folder path.</value>
        public static string AppDataCommon { get; private set; }

        /// <summary>
        /// Gets the default label location path.
        /// </summary>
        /// <value>The default label location path.</value>
        public static string DefaultMyLabels { get; private set; }

        /// <summary>
        /// Gets the default saved labels location path.
        /// </summary>
        /// <value>The default saved labels location path.</value>
        public static string DefaultSavedLabels { get; private set; }

        /// <summary>
        /// Gets the default logs location path.
        /// </summary>
        /// <value>The default logs location path.</value>
        public static string DefaultLogs { get; private set; }

        /// <summary>
        /// Gets or sets the label location path.
        /// </summary>
        /// <value>The label location path.</value>
        public string MyLabels { get; private set; }

        /// <summary>
        /// Gets or sets the saved labels location path.
        /// </summary>
        /// <value>The saved labels location path.</value>
        public string SavedLabels
        {
            get => _samplesLocation;

            private set
            {
                if (_samplesLocation == value)
                {
                    return;
                }

                _samplesLocation = value;
                // Only fires on an actual change, because equal values return early above.
                _savedLabelsChanged?.Invoke(value);
            }
        }

        /// <summary>
        /// Gets or sets the logs location path.
        /// </summary>
        /// <value>The logs location path.</value>
        public string Logs { get; private set; }

        /// <summary>
        /// Notifies when <see cref="SavedLabels"/> changes.
        /// </summary>
        public event Action<string> SavedLabelsChanged
        {
            add => _savedLabelsChanged += value;
            remove => _savedLabelsChanged -= value;
        }

        static ApplicationDirectories()
        {
            // All three app data roots end in Company and ProductName under their special folder,
            // so the machine-wide, roaming and local copies stay apart.
            AppDataLocal = Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
                Application.Company,
                Application.ProductName);

            AppDataRoaming = Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
                Application.Company,
                Application.ProductName);

            AppDataCommon = Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),
                Application.Company,
                Application.ProductName);

            // Personal resolves to the user's Documents folder, so the defaults live under
            // Documents.
            DefaultMyLabels = Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.Personal),
                "My Labels");

            // The defaults are built once per process and do not follow a changed MyLabels.
            DefaultSavedLabels = Path.Combine(DefaultMyLabels, "Saved Labels");

            DefaultLogs = Path.Combine(DefaultMyLabels, "Logs");
        }

        /// <summary>
        /// Constructs a new instance.
        /// </summary>
        public ApplicationDirectories()
        {
            // MyLabels must be set before the next two lines, which build on it.
            MyLabels = DefaultMyLabels;
            // This runs before any handler can subscribe, so the initial value raises no
            // SavedLabelsChanged.
            SavedLabels = Path.Combine(MyLabels, "Saved Labels");
            Logs = Path.Combine(MyLabels, "Logs");
        }

        /// <summary>
        /// Dependency injection method for getting <see cref="IAppSettingsService"/>.
        /// </summary>
        [Dependency]
        public IAppSettingsService SettingsService
        {
            // Unity sets this after construction, replacing the default with the stored location
            // when one exists. Assigning null here throws.
            set => SavedLabels = CalculateSavedLabels(value.GetSettings());
        }

        /// <summary>
        /// Dependency injection method for getting <see cref="IEventAggregator"/>.
        /// </summary>
        [Dependency]
        public IEventAggregator EventAggregator
        {
            // Keeps SavedLabels in step with every published settings update after injection.
            set => value.GetEvent<ApplicationSettingsUpdatedEvent>().Subscribe(OnSettingsUpdated);
        }

        private string CalculateSavedLabels(IApplicationSettings settings)
        {
            // A null location falls back to the Saved Labels folder under MyLabels; an empty
            // string is kept as is.
            return settings.SavedLabelsLocation ?? Path.Combine(MyLabels, "Saved Labels");
        }

        private void OnSettingsUpdated(IApplicationSettings settings)
        {
            SavedLabels = CalculateSavedLabels(settings);
        }

        /// <summary>
        /// Gets or sets a custom save as location while using Save as command.
        /// </summary>
        public string CustomSaveAsLocation { get; set; }

        /// <summary>
        /// The company and product folder names under the app data roots.
        /// </summary>
        private static class Application
        {
            public const string Company = "TalbeRia";

            public const string ProductName = "TalbeRia";
        }
    }
}
