/*
 * Finds an installed stock label library and a user's saved-labels folder, and keeps a SQLite
 * index of the saved-labels folder up to date. The constructor only records these locations.
 * TryCreateDefaultLibraryFolder must run before the index and the folder watcher exist. When a
 * supported file is created or deleted, a one-second idle timer is enabled. Its tick disposes
 * every saved-labels connection still alive, rebuilds the index and raises MyLabelsLibraryChanged.
 * A change of the saved-labels directory swaps the watcher and rebuilds at once, without waiting
 * for the timer.
 */
using MSINet;
using Prism.Logging;
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Data.SQLite;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Security.AccessControl;
using System.Windows.Threading;
using TalbeRia.Infrastructure.Properties;
using Cdy = TalbeRia.Shared.Cdy;

namespace TalbeRia.Infrastructure.Library
{
    public class TalbeRiaLibrary
    {
        private string _stockLocation;
        private string _myLabelsLocation;

        private Guid _guid;
        private Version _version;

        private ILoggerFacade myLogger;
        private SQLiteConnection _myLabelsDatabase;

        private FileSystemWatcher _myLabelsWatcher;
        /// <summary>
        /// Holds the connections handed out by OpenMyLabelsDatabase weakly, so tracking them does
        /// not keep unused connections alive. A rebuild disposes those still reachable, including
        /// the index connection held in _myLabelsDatabase.
        /// </summary>
        private List<WeakReference<SQLiteConnection>> _myLabelsDatabaseReferences;
        /// <summary>
        /// Starts disabled and is enabled by watcher events. The tick handler disables it again, so
        /// events that arrive before a tick lead to one rebuild rather than one per file.
        /// </summary>
        private DispatcherTimer _myLabelChangedTimer;

        public event EventHandler MyLabelsLibraryChanged;

        public TalbeRiaLibrary(ILoggerFacade logger, ApplicationDirectories applicationDirectories)
        {
            myLogger = logger;

            // If no matching product is installed or its install folder is gone, the guid,
            // location and version keep their defaults. StockLibraryFound then reports false,
            // because Directory.Exists returns false for null.
            InstalledProduct product = GetInstalledLibrary();

            if ((product != null) && Directory.Exists(product.InstallLocation))
            {
                _guid = product.GUID;
                _stockLocation = product.InstallLocation;
                _version = product.Version;
            }

            applicationDirectories.SavedLabelsChanged += OnSavedLabelsChangedDirectory;
            _myLabelsLocation = applicationDirectories.SavedLabels;

            _myLabelsDatabaseReferences = new List<WeakReference<SQLiteConnection>>();
            // The timer runs on the dispatcher of the constructing thread at ApplicationIdle
            // priority, so the rebuild and the change event run on that thread once it is idle.
            _myLabelChangedTimer = new DispatcherTimer(TimeSpan.FromSeconds(1d), DispatcherPriority.ApplicationIdle, OnMyLabelChangedTimerTick, System.Windows.Threading.Dispatcher.CurrentDispatcher)
            {
                IsEnabled = false
            };
        }

        public string StockLocation
        {
            get
            {
                return _stockLocation;
            }
        }

        public string MyLabelsLocation
        {
            get
            {
                return _myLabelsLocation;
            }
        }

        public bool StockLibraryFound
        {
            get
            {
                return Directory.Exists(_stockLocation);
            }
        }

        public bool MyLibraryFound
        {
            get
            {
                return Directory.Exists(_myLabelsLocation);
            }
        }

        public Version StockVersion
        {
            get
            {
                return _version;
            }
        }

        /// <summary>
        /// Returns true when the saved-labels folder exists or was just created, with its index and
        /// watcher built, and returns false when that index cannot be opened.
        /// </summary>
        public bool TryCreateDefaultLibraryFolder()
        {
            if (Directory.Exists(_myLabelsLocation))
            {
                if (!TryCreateMyLabelsIndex())
                {
                    return false;
                }

                // When the current user lacks read access the watcher is null, so the method still
                // returns true but changes on disk go unnoticed.
                _myLabelsWatcher = CreateMyLabelsWatcher();

                return true;
            }
            else if (new Uri(_myLabelsLocation).IsUnc)
            {
                // A missing folder on a UNC path is not created.
                return false;
            }
            else
            {
                try
                {
                    Directory.CreateDirectory(_myLabelsLocation);
                }
                catch (PathTooLongException)
                {
                    return false;
                }
                catch (UnauthorizedAccessException)
                {
                    return false;
                }
                catch (DirectoryNotFoundException)
                {
                    return false;
                }

                // The folder now exists, so the first branch builds its index and watcher.
                return TryCreateDefaultLibraryFolder();
            }
        }

        public static InstalledProduct GetInstalledLibrary()
        {
            // Returns the first installed product whose name matches, or null when none does.
            return InstalledProduct.EnumerateInstalledProducts().FirstOrDefault(c => c.ProductName == Cdy.B21ef);
        }

        public DbConnection OpenStockLabelsDatabase()
        {
            if (StockLibraryFound == false)
            {
                return null;
            }

            // Returns an unopened connection that the caller opens and disposes. Unlike
            // saved-labels connections it is not tracked, so rebuilds leave it alone.
            string database = Path.Combine(_stockLocation, Cdy.H57ce);
            var connection = new SQLiteConnection(string.Format(Cdy.Gfde, database));
            
            return connection;
        }

        public DbConnection OpenMyLabelsDatabase()
        {
            if (MyLibraryFound == false)
            {
                return null;
            }

            var connection = new SQLiteConnection(Cdy.Gfde.T7a("***", Cdy.L490e));

            // Tracking lets OnMyLabelsChanged dispose this connection before the index is rebuilt.
            _myLabelsDatabaseReferences.Add(new WeakReference<SQLiteConnection>(connection));

            return connection;
        }

        public bool CheckLibraryFolderExistance()
        {
            return Directory.Exists(_myLabelsLocation);
        }

        private SQLiteConnection CreateMyLabelsIndex()
        {
            var database = OpenMyLabelsDatabase() as SQLiteConnection;

            // The connection comes from OpenMyLabelsDatabase, so it is tracked too and the next
            // rebuild disposes it.
            database.Open();

            // SetCloseConnection(false) keeps the connection open after indexing, so it can be
            // stored in _myLabelsDatabase and used later.
            FolderIndexer.Builder builder = FolderIndexer.Builder
                .Create(database, myLogger)
                .SetTargetDirectory(_myLabelsLocation)
                .SetTargetDirectoryName(Resources.Folder_MySavedLabels)
                .SetCollectRootDirectory(true)
                .SetCloseConnection(false);

            builder
                .Build()
                .Index();

            return database;
        }

        private bool TryCreateMyLabelsIndex()
        {
            try
            {
                _myLabelsDatabase = CreateMyLabelsIndex();
                return true;
            }
            catch (Exception e) when (e is ArgumentException || e is DbException)
            {
                myLogger.Log("Unable to open the my labels index\r\n" + e, Category.Exception, Priority.High);
                return false;
            }
        }

        private FileSystemWatcher CreateMyLabelsWatcher()
        {
            if (!CurrentUserSecurity.Instance.HasAccess(new DirectoryInfo(_myLabelsLocation), FileSystemRights.Read))
            {
                return null;
            }

            var watcher = new FileSystemWatcher(_myLabelsLocation)
            {
                IncludeSubdirectories = true
            };

            // Only creations and deletions are handled; no handler is attached for other kinds of
            // change.
            watcher.Created += OnMyLabelChanged;
            watcher.Deleted += OnMyLabelChanged;

            watcher.NotifyFilter = NotifyFilters.FileName | NotifyFilters.LastWrite;
            watcher.EnableRaisingEvents = true;

            return watcher;
        }

        private void OnMyLabelChanged(object sender, FileSystemEventArgs e)
        {
            // Events for files that are not label files are dropped before the timer is touched.
            if (IsSupportedFile(e.FullPath) == false)
            {
                return;
            }

            myLogger.Log(String.Format(Cdy.P53ec, e.FullPath), Category.Debug, Priority.None);

            _myLabelChangedTimer.IsEnabled = true;
        }

        private void OnMyLabelChangedTimerTick(object sender, EventArgs e)
        {
            OnMyLabelsChanged();
        }

        private void OnMyLabelsChanged()
        {
            // The timer is disabled first, so events after this point start a new one-second wait.
            _myLabelChangedTimer.IsEnabled = false;

            // Open connections, including the previous index connection, are disposed before
            // reindexing.
            foreach (WeakReference<SQLiteConnection> connectionReference in _myLabelsDatabaseReferences)
            {
                if (connectionReference.TryGetTarget(out SQLiteConnection connection))
                {
                    connection.Dispose();
                }
            }

            // Clearing drops dead references as well. The new index connection is added again when
            // CreateMyLabelsIndex calls OpenMyLabelsDatabase.
            _myLabelsDatabaseReferences.Clear();

            // An index that cannot be opened is logged and nothing is told of a change.
            if (TryCreateMyLabelsIndex())
            {
                MyLabelsLibraryChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        private static bool IsSupportedFile(string path)
        {
            var extension = System.IO.Path.GetExtension(path);
            // This is a case-insensitive substring match, so an extension counts as supported when
            // it contains either token anywhere.
            var ap = extension.IndexOf(Cdy.F193c, StringComparison.InvariantCultureIgnoreCase) >= 0;

            return ap || extension.IndexOf(Cdy.G6c95, StringComparison.InvariantCultureIgnoreCase) >= 0;
        }

        private void OnSavedLabelsChangedDirectory(string path)
        {
            myLogger.Log(Cdy.K3d87 + path + Cdy.I8199, Category.Warn, Priority.None);

            _myLabelsLocation = path;

            if (!Directory.Exists(_myLabelsLocation))
            {
                // Unlike TryCreateDefaultLibraryFolder, this does not catch a failure to create
                // the folder, so the exception leaves the event handler.
                Directory.CreateDirectory(_myLabelsLocation);
            }

            if (_myLabelsWatcher != null)
            {
                // Raising is stopped and the handlers unhooked before disposal, so a late event
                // from the old folder cannot enable the timer.
                _myLabelsWatcher.EnableRaisingEvents = false;
                _myLabelsWatcher.Created -= OnMyLabelChanged;
                _myLabelsWatcher.Deleted -= OnMyLabelChanged;
                _myLabelsWatcher.Dispose();
            }

            _myLabelsWatcher = CreateMyLabelsWatcher();

            // Rebuilds immediately rather than through the timer, disposing connections that still
            // point at the old folder's index.
            OnMyLabelsChanged();
        }
    }
}
