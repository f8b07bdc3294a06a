/*
 * Tracks updates for a fixed set of products over one update channel at a time. A check asks the
 * channel for updates, filters them against each product's installed version and publishes the
 * result. Downloads go through the channel and are saved per channel name in the persistence
 * store. SwitchChannel reloads that saved list so finished downloads survive a restart. Installing
 * starts the external installer, either directly or after the application shuts down. Status
 * changes and results are reported through events, and the task continuations run on the caller's
 * synchronization context.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using TalbeRia.Infrastructure.Model;
using TalbeRia.Infrastructure.Persistance;
using TalbeRia.Infrastructure.Updates;
using Unity;
using Prism.Events;
using Prism.Logging;

namespace TalbeRia.Infrastructure
{
    public class UpdateService : IUpdateService
    {
        #region Private members

        /// <summary>
        /// Keyed by product name, which is how each update's Product string is matched back to its
        /// installed product.
        /// </summary>
        private Dictionary<string, Product> _products;
        /// <summary>
        /// RegisterUpdateChecker unregisters any existing checker first, so through that path this
        /// set holds at most one checker.
        /// </summary>
        private HashSet<IUpdateChecker> _updateCheckers;
        /// <summary>
        /// Null means nothing is available; CheckForUpdates never stores an empty array.
        /// </summary>
        private Update[] _availableUpdates;
        private readonly ILoggerFacade _logger;
        private readonly IUnityContainer _container;
        private readonly string _installerPath;
        private UpdateServiceStatus _status;
        private readonly IPersist<Update> _updatePersist;
        private readonly IComparer<Version> _versionComparer;

        #endregion

        #region Constructors

        public UpdateService(ILoggerFacade logger, IUpdateChannel channel, IPersist<Update> updatePersist, Product[] products, IEventAggregator eventAggregator, IUnityContainer container)
        {
            _versionComparer = new InverseVersionComparer();
            _products = products.ToDictionary(p => p.Name);
            _updateCheckers = new HashSet<IUpdateChecker>();
            _logger = logger;
            _container = container;
            _installerPath = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "TalbeRia.Installer.exe");
            // Progress<T> captures the synchronization context current at construction, so
            // progress events are posted to that context.
            _downloadProgress = new Progress<int>(OnDownloadProgressChanged);
            _updatePersist = updatePersist;

            if (eventAggregator != null)
            {
                eventAggregator.GetEvent<Events.ApplicationSettingsUpdatedEvent>()?.Subscribe(a =>
                {
                    // The registered checkers' type names are compared with the single name from
                    // the settings, so an unchanged setting leaves the current checker in place.
                    if (!_updateCheckers.Select(uc => uc.GetType().Name).SequenceEqual(new string[] { a.UpdateChecker }))
                    {
                        foreach (var uc in _updateCheckers.ToArray())
                            UnregisterUpdateChecker(uc);

                        // A null setting only unregisters the current checkers, leaving none
                        // registered.
                        if (a.UpdateChecker != null)
                            RegisterUpdateChecker(a.UpdateChecker);
                    }
                });
            }

            // Runs last because it reads from _updatePersist. Subscribers cannot exist yet, so its
            // UpdatesDownloaded event reaches no one here.
            this.SwitchChannel(channel);
        }

        #endregion

        #region Public members

        public event Action<UpdateServiceStatus> StatusChanged;
        public event Action<Update[]> UpdatesAvailable;
        public event Action<Update[]> DownloadingUpdates;
        public event Action<Update[]> UpdatesDownloaded;
        public event Action<int> UpdatesDownloadProgressChanged;

        public IReadOnlyCollection<TalbeRia.Infrastructure.Updates.Product> Products
        {
            get { return _products.Values; }
        }

        public IUpdateChannel Channel { get; private set; }

        public Update[] AvailableUpdates
        {
            get { return _availableUpdates; }
        }

        public UpdateServiceStatus Status
        {
            get
            {
                return _status;
            }

            // The event fires only on a real change, so setting the same status twice raises it
            // once.
            private set
            {
                if (_status == value)
                    return;

                _status = value;
                this.StatusChanged?.Invoke(value);
            }
        }

        public bool AutoDownloadUpdates { get; set; }

        public IReadOnlyCollection<IUpdateChecker> UpdateCheckers
        {
            get { return _updateCheckers; }
        }

        /// <summary>
        /// Builds a channel whose address is the configured base with the channel name appended as
        /// a relative path.
        /// </summary>
        public static WebUpdateChannel GetUpdateChannel(string channelName)
        {
            // The update server's address is a setting, so that it can point at another server.
            var u = ConfigurationManager.AppSettings["UpdateAddress"] ?? "https://updates.example/";

            if (string.IsNullOrEmpty(u))
                return null;

            // Without the trailing slash, relative resolution would replace the base's last path
            // segment with the channel name instead of adding the name beneath it.
            if (!u.EndsWith("/"))
                u += "/";

            Uri uri;
            Uri.TryCreate(new Uri(u), channelName, out uri);

            return new WebUpdateChannel(channelName, uri.ToString());
        }

        /// <summary>
        /// FromCurrentSynchronizationContext throws InvalidOperationException when the calling
        /// thread has no synchronization context, so this must be called from such a thread, such
        /// as the UI thread.
        /// </summary>
        public Task<Update[]> CheckForUpdates()
        {
            _logger.Log("Checking for updates", Category.Debug, Priority.None);

            this.Status = UpdateServiceStatus.Checking;

            return this.Channel.CheckForUpdates().ContinueWith(t =>
            {
                var updates = new List<Update>();

                // Updates for products not in _products are dropped.
                if (t.Result != null)
                {
                    foreach (var group in t.Result.GroupBy(u => u.Product))
                    {
                        if (_products.TryGetValue(group.Key, out var p))
                        {
                            //The current version is the minimum version.
                            var v = p?.InstalledVersion;

                            //Get the major updates
                            var majors = group.Where(u => u.UpdateType == UpdateType.Major);

                            // When a major update exists, the highest major version becomes the
                            // floor, so older minor updates are skipped because the major one
                            // replaces them.
                            if (majors.Any())
                                v = majors.Max(u => u.Version);

                            // Example: installed 1.2, offered 1.3 minor, 2.0 major and 2.1 minor.
                            // The floor becomes 2.0, so 2.0 and 2.1 are kept and 1.3 is dropped.
                            // With no major update, the floor is 1.2 and both minors are kept.
                            var matched = group.Where(u => _versionComparer.Compare(u.Version, p?.InstalledVersion) > 0 && _versionComparer.Compare(u.Version, v) >= 0);
                            updates.AddRange(matched);
                        }
                    }
                }

                var updatesArray = updates.Any() ? updates.ToArray() : null;

                // The event and the log fire only when the list differs element by element from
                // the stored one, so repeated checks returning the same updates stay silent.
                if (updatesArray != null && _availableUpdates != updatesArray && (_availableUpdates == null || !_availableUpdates.SequenceEqual(updatesArray)))
                {
                    _logger.Log(string.Format("New updates found for {0}", string.Join(", ", updatesArray.Select(u => string.Format("{0}", u.ToString())))), Category.Info, Priority.None);

                    _availableUpdates = updatesArray;
                    this.UpdatesAvailable?.Invoke(updatesArray);

                    if (this.AutoDownloadUpdates)
                    {
                        // The download is not awaited; the new list is returned right away and
                        // download progress is reported through the events.
                        this.DownloadUpdates(updatesArray);
                        return updatesArray;
                    }
                }
                else
                {
                    // An identical list is kept, but finding nothing clears the stored list.
                    if (updatesArray == null)
                        _availableUpdates = null;

                    _logger.Log("No updates for report", Category.Debug, Priority.None);
                }

                if (this.Status == UpdateServiceStatus.Checking)
                    this.Status = UpdateServiceStatus.Idle;

                return _availableUpdates;
            }, TaskScheduler.FromCurrentSynchronizationContext());
        }

        /// <summary>
        /// A null array throws, an empty one yields null, and an all-downloaded one is returned as
        /// is without touching the channel.
        /// </summary>
        public Task<Update[]> DownloadUpdates(Update[] updates)
        {
            if (updates == null)
                throw new ArgumentNullException(nameof(updates));

            if (updates.Length == 0)
                return Task.FromResult<Update[]>(null);

            if (updates.All(u => u.IsDownloaded))
                return Task.FromResult(updates);

            // Only the updates not yet downloaded go to the channel, so the result then excludes
            // those already downloaded.
            if (updates.Any(c => c.IsDownloaded))
                updates = updates.Where(u => !u.IsDownloaded).ToArray();

            this.DownloadingUpdates?.Invoke(updates);
            this.Status = UpdateServiceStatus.Downloading;

            _logger.Log(string.Format("Downloading updates {0}", string.Join(", ", updates.Select(u => u.Filename))), Category.Info, Priority.None);

            return this.Channel.DownloadUpdates(updates, _downloadProgress).ContinueWith(t =>
            {
                // If the channel task failed, reading Result throws an AggregateException here and
                // the returned task faults before anything is persisted or announced.
                var result = t.Result;

                _logger.Log(string.Format("Downloaded updates {0}", string.Join(", ", result.Select(u => u.Filename))), Category.Info, Priority.None);

                // Store the updates in the database
                foreach (var u in result)
                    _updatePersist.InsertItem(Channel.Name, u);

                this.UpdatesDownloaded?.Invoke(result);

                if (this.Status == UpdateServiceStatus.Downloading)
                    this.Status = UpdateServiceStatus.Idle;

                return result;
            }, TaskScheduler.FromCurrentSynchronizationContext());
        }

        public Update[] GetAvailableUpdates(Product product)
        {
            return this._availableUpdates?.Where(c => c.Product == product.Name).ToArray();
        }

        /// <summary>
        /// Ignores updates that are not downloaded. The rest are removed from the store before the
        /// installer is launched.
        /// </summary>
        public void InstallUpdates(Update[] updates)
        {
            if (updates == null)
                return;

            updates = updates.Where(u => u.IsDownloaded).ToArray();

            if (updates.Length == 0)
                return;

            foreach (var update in updates)
            {
                // Remove from repository
                _updatePersist.RemoveItem(Channel.Name, update);
            }

            this.Status = UpdateServiceStatus.Installing;

            // Files are passed in ascending version order, each quoted and separated by spaces.
            var files = updates.OrderBy(u => u.Version).Select(u => u.DownloadedFile);
            var updateFiles = string.Join(" ", files.Select(u => string.Format("\"{0}\"", u)));

            _logger.Log("Installing updates: " + updateFiles, Category.Info, Priority.None);

            // The indexer throws KeyNotFoundException for an update whose product is not in
            // _products.
            if (updates.Any(u => _products[u.Product].RequiresRestart))
            {
                // This path runs the installer from a copy in the temp directory, overwriting any
                // earlier copy there.
                var installerCopyPath = Path.Combine(Path.GetTempPath(), Path.GetFileName(_installerPath));
                var sb = new StringBuilder();
                // cmd waits two seconds after the application has exited before starting the
                // copied installer with the update files.
                sb.Append("/c timeout /t 2 /NOBREAK && ");
                sb.Append(string.Format("\"{0}\"", installerCopyPath));
                sb.Append(" ");
                sb.Append(updateFiles);

                if (File.Exists(installerCopyPath))
                    File.Delete(installerCopyPath);

                File.Copy(_installerPath, installerCopyPath);

                // The process is started from the Exit handler, so it starts only once Shutdown
                // has run.
                Application.Current.Exit += (s, e) =>
                {
                    //cmd.exe waits for the program to exit, then starts the copied installer
                    Process.Start(new ProcessStartInfo("cmd.exe", sb.ToString()));
                };

                _logger.Log("Launching: cmd.exe " + sb, Category.Info, Priority.None);
                Application.Current.Shutdown();
            }
            else
            {
                var installer = Process.Start(new ProcessStartInfo(_installerPath, updateFiles));
                // Captured here because Exited is raised on a thread-pool thread, and Status must
                // be set back on this context.
                var ts = TaskScheduler.FromCurrentSynchronizationContext();

                if (installer != null)
                {
                    EventHandler onInstallerExit = null;

                    onInstallerExit = (s, e) =>
                    {
                        // The handler detaches itself so that it runs once and leaves no reference
                        // behind on the process.
                        installer.Exited -= onInstallerExit;

                        new Task(() =>
                        {
                            this.Status = UpdateServiceStatus.Idle;
                        }).Start(ts);
                    };

                    // Exited is raised only when EnableRaisingEvents is true.
                    installer.EnableRaisingEvents = true;
                    installer.Exited += onInstallerExit;
                }
            }
        }
        
        /// <summary>
        /// An empty name resolves to no checker, and the overload then throws
        /// ArgumentNullException.
        /// </summary>
        public void RegisterUpdateChecker(string checker)
        {
            this.RegisterUpdateChecker(this.CreateChecker(checker));
        }
        
        public void RegisterUpdateChecker(IUpdateChecker checker)
        {
            if (checker == null)
                throw new ArgumentNullException();

            // SingleOrDefault would throw if more than one checker were present. The
            // replace-on-register rule below keeps the count at one or less.
            var oldChecker = _updateCheckers.OfType<IUpdateChecker>().SingleOrDefault();

            if (oldChecker != null)
                this.UnregisterUpdateChecker(oldChecker);

            checker.Register(this);
            _updateCheckers.Add(checker);
        }

        public void UnregisterUpdateChecker(IUpdateChecker checker)
        {
            if (checker == null)
                throw new ArgumentNullException();

            // Unregister is called on the checker even when it is not in the set.
            checker.Unregister();
            _updateCheckers.Remove(checker);
        }

        public void SwitchChannel(IUpdateChannel channel)
        {
            if (channel == null)
                throw new ArgumentNullException(nameof(channel));

            this.Channel = channel;

            // Retrieve available updates from the database for this channel
            _availableUpdates = _updatePersist.GetItems(channel.Name)?.Where(u => u.IsDownloaded && File.Exists(u.DownloadedFile)).ToArray();

            if (_availableUpdates != null && _availableUpdates.Any())
                this.UpdatesDownloaded?.Invoke(_availableUpdates);
        }
        #endregion

        #region Private members

        /// <summary>
        /// Resolves a named IUpdateChecker registration from the container. An empty name gives
        /// null instead of a resolve call.
        /// </summary>
        private IUpdateChecker CreateChecker(string checkerName)
        {
            if (string.IsNullOrEmpty(checkerName))
                return null;
            else
                return _container.Resolve<IUpdateChecker>(checkerName);
        }

        private IProgress<int> _downloadProgress;

        private void OnDownloadProgressChanged(int totalPercentProgress)
        {
            this.UpdatesDownloadProgressChanged?.Invoke(totalPercentProgress);
        }

        #endregion

        #region Nested types

        class InverseVersionComparer : IComparer<Version>
        {
            public int Compare(Version x, Version y)
            {
                if (x == null && y == null)
                    return 0;
                else if (x != null && y == null)
                    return 1;
                else if (x == null && y != null)
                    return -1;

                if (x.Major != y.Major)
                {
                    if (x.Major > y.Major)
                        return 1;
                    else
                        return -1;
                }

                if (x.Minor != y.Minor)
                {
                    if (x.Minor > y.Minor)
                        return 1;
                    else
                        return -1;
                }

                // An unset Build is -1 in System.Version, so 1.2 compares below 1.2.0.
                if (x.Build != y.Build)
                {
                    if (x.Build > y.Build)
                        return 1;
                    else
                        return -1;
                }

                return 0;
            }
        }
        #endregion
    }
}
