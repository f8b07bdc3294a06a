/*
 * Puts two optional database-backed template loaders, one for stock labels and one for my labels,
 * behind a single library service, and merges their results when a request names no folder.
 * TryCreateLibrary has to run first, because it creates a loader only for each library it finds;
 * until then the queries return a null result or a null task. GetTopLevelDirectories caches the
 * my-labels folder entry. MyLabelsLibrary_Changed later points that entry at a freshly built
 * loader whenever the my-labels library reports a change.
 */
using Unity;
using Newtonsoft.Json;
using Prism.Logging;
using TalbeRia.Infrastructure.Library;
using TalbeRia.Infrastructure.Model;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data.Common;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;

namespace TalbeRia.Infrastructure
{
    /// <summary>
    /// Service that provides access to the label library.
    /// </summary>
    public class LabelLibraryService : IxtaVexLibraryService
    {
        private IPrinterManagementService _printerManagementService;
        private ILoggerFacade _logger;
        private IUnityContainer _container;

        private TalbeRiaLibrary _labelLibrary;
        /// <summary>
        /// These stay null until TryCreateLibrary finds the matching library, and the merged
        /// queries skip whichever loader is null.
        /// </summary>
        private IxtaVexLoader _stockLoader = null;
        private IxtaVexLoader _myLabelsLoader = null;

        /// <summary>
        /// Set in the continuation of GetTopLevelDirectories and read by MyLabelsLibrary_Changed to
        /// hand a rebuilt loader to the existing entry.
        /// </summary>
        private LabelLibraryDirectoryEntry _myLabelsFolder = null;

        public LabelLibraryService(IPrinterManagementService printerManagementService, ILoggerFacade logger, IUnityContainer container)
        {
            _printerManagementService = printerManagementService;
            _logger = logger;
            _container = container;

            // Only resolves the library here; no loader exists until TryCreateLibrary succeeds.
            _labelLibrary = container.Resolve<TalbeRiaLibrary>();
        }

        #region IxtaVexLibraryService

        /// <summary>
        /// Gets the installed label library.
        /// </summary>
        public TalbeRiaLibrary InstalledLibrary
        {
            get
            {
                return _labelLibrary;
            }
        }

        /// <summary>
        /// Gets the top level directories of the my labels and stock libraries.
        /// </summary>
        /// <returns></returns>
        public Task<IReadOnlyCollection<LabelLibraryDirectoryEntry>> GetTopLevelDirectories()
        {
            // The null-conditional call yields a null task for a loader that has not been created,
            // and the checks below drop it.
            Task<IReadOnlyCollection<LabelLibraryDirectoryEntry>> myLabelsDirectoriesTask = _myLabelsLoader?.GetTopLevelDirectories();
            Task<IReadOnlyCollection<LabelLibraryDirectoryEntry>> stockDirectoriesTask = _stockLoader?.GetTopLevelDirectories();
            List<Task<IReadOnlyCollection<LabelLibraryDirectoryEntry>>> taskList = new List<Task<IReadOnlyCollection<LabelLibraryDirectoryEntry>>>(2);
            if (myLabelsDirectoriesTask != null)
            {
                taskList.Add(myLabelsDirectoriesTask);
            }
            if (stockDirectoriesTask != null)
            {
                taskList.Add(stockDirectoriesTask);
            }

            // When neither loader exists, the task completes with null rather than an empty
            // collection, so callers must check for null.
            if (taskList.Count == 0)
            {
                return Task.FromResult<IReadOnlyCollection<LabelLibraryDirectoryEntry>>(null);
            }

            // WhenAll returns results in the order of taskList, so my-labels directories come
            // before stock directories in the merged list.
            return Task.WhenAll(taskList).ContinueWith<IReadOnlyCollection<LabelLibraryDirectoryEntry>>(antc =>
            {
                // A fault in either loader discards the results of both: the flattened exception
                // is logged and the task completes with null.
                if (antc.IsFaulted)
                {
                    _logger.Log("An error occurred retrieving template directory...\r\n" + antc.Exception.Flatten().ToString(), Category.Exception, Priority.Medium);
                    return null;
                }

                // Single requires the my-labels loader to return exactly one top-level directory;
                // any other count throws inside the continuation and faults the returned task.
                _myLabelsFolder = myLabelsDirectoriesTask?.Result.Single();

                List<LabelLibraryDirectoryEntry> results = new List<LabelLibraryDirectoryEntry>();
                // For example, my labels [A] and stock [B, C] give [A, B, C].
                results.AddRange(antc.Result.SelectMany(c => c));

                return results.AsReadOnly();
            });
        }

        /// <summary>
        /// Returns templates of given name, in specified directory.
        /// If no directory given, names search in both stock and my label directories.
        /// </summary>
        /// <param name="name"></param>
        /// <param name="inFolder"></param>
        /// <returns></returns>
        public Task<IReadOnlyCollection<LabelLibraryTemplateEntry>> FindTemplates(string name, LabelLibraryDirectoryEntry inFolder)
        {
            // With no folder, both libraries are searched, and each loader is also passed the null
            // folder.
            if (inFolder == null)
            {
                Task<IReadOnlyCollection<LabelLibraryTemplateEntry>> stockTask = _stockLoader?.FindTemplates(name, inFolder);
                Task<IReadOnlyCollection<LabelLibraryTemplateEntry>> myLabelsTask = _myLabelsLoader?.FindTemplates(name, inFolder);
                Task<IReadOnlyCollection<LabelLibraryTemplateEntry>[]> tasks = null;

                // The three branches cover each mix of present loaders; when both are missing,
                // tasks stays null and the method returns a null task rather than a task.
                if (myLabelsTask == null && stockTask != null)
                {
                    tasks = Task.WhenAll(stockTask);
                }
                if (myLabelsTask != null && stockTask == null)
                {
                    tasks = Task.WhenAll(myLabelsTask);
                }
                if (myLabelsTask != null && stockTask != null)
                {
                    tasks = Task.WhenAll(myLabelsTask, stockTask);
                }

                // Unlike GetTopLevelDirectories, faults are not caught here: antc.Result rethrows
                // them. The merge also runs on the caller's synchronization context, so
                // FromCurrentSynchronizationContext throws if the calling thread has none.
                return tasks?.ContinueWith<IReadOnlyCollection<LabelLibraryTemplateEntry>>(antc => antc.Result.SelectMany(c => c).ToArray(), TaskScheduler.FromCurrentSynchronizationContext());
            }
            else
            {
                // A given folder is routed to a single loader, chosen by the folder's IsStock
                // flag.
                return (inFolder.IsStock ? _stockLoader : _myLabelsLoader).FindTemplates(name, inFolder);
            }
        }

        /// <summary>
        /// Returns all of the templates in the given directory.
        /// If no directory given, returns all of the templates in database.
        /// </summary>
        /// <param name="inFolder"></param>
        /// <returns></returns>
        public Task<IReadOnlyCollection<LabelLibraryTemplateEntry>> GetAllTemplates(LabelLibraryDirectoryEntry inFolder)
        {
            if (inFolder == null)
            {
                Task<IReadOnlyCollection<LabelLibraryTemplateEntry>> stockTask = _stockLoader?.GetAllTemplates(inFolder);
                Task<IReadOnlyCollection<LabelLibraryTemplateEntry>> myLabelsTask = _myLabelsLoader?.GetAllTemplates(inFolder);
                Task<IReadOnlyCollection<LabelLibraryTemplateEntry>[]> tasks = null;

                if (myLabelsTask == null && stockTask != null)
                {
                    tasks = Task.WhenAll(stockTask);
                }
                if (myLabelsTask != null && stockTask == null)
                {
                    tasks = Task.WhenAll(myLabelsTask);
                }
                if (myLabelsTask != null && stockTask != null)
                {
                    tasks = Task.WhenAll(myLabelsTask, stockTask);
                }

                // Same merge as in FindTemplates: the order is my labels then stock, faults
                // propagate through Result, and the work runs on the caller's synchronization
                // context.
                return tasks?.ContinueWith<IReadOnlyCollection<LabelLibraryTemplateEntry>>(antc => antc.Result.SelectMany(c => c).ToArray(), TaskScheduler.FromCurrentSynchronizationContext());
            }
            else
            {
                // Routed by IsStock, as in FindTemplates.
                return (inFolder.IsStock ? _stockLoader : _myLabelsLoader).GetAllTemplates(inFolder);
            }
        }

        /// <summary>
        /// Create default library location directory if doesn't already exist.
        /// </summary>
        /// <returns></returns>
        public bool TryCreateLibrary()
        {
            // If the default folder cannot be created, the method returns false and leaves the
            // loaders and the event subscription untouched.
            if (_labelLibrary.TryCreateDefaultLibraryFolder())
            {
                // Each successful call adds this handler, so later changes to the my-labels
                // location rebuild its loader.
                _labelLibrary.MyLabelsLibraryChanged += MyLabelsLibrary_Changed;

                _logger.Log("My labels library location...\r\n" + _labelLibrary.MyLabelsLocation, Category.Warn, Priority.None);

                if (_labelLibrary.MyLibraryFound)
                {
                     // The second argument is false for the my-labels loader and true for the
                     // stock loader.
                     _myLabelsLoader = new DbLabelLoader(_labelLibrary.OpenMyLabelsDatabase, false, _printerManagementService, _logger);
                }
                else
                {
                    _logger.Log("Unable to open my labels library", Category.Warn, Priority.None);
                }

                if (_labelLibrary.StockLibraryFound)
                {
                    _logger.Log("Stock library location...\r\n" + _labelLibrary.StockLocation, Category.Warn, Priority.None);
                    _stockLoader = new DbLabelLoader(_labelLibrary.OpenStockLabelsDatabase, true, _printerManagementService, _logger);
                }
                else
                {
                    _logger.Log("Unable to open stock labels library", Category.Warn, Priority.None);
                }

                // Returns true once the folder exists, even if neither library was found and both
                // loaders are still null.
                return true;
            }

            return false;
        }

        /// <summary>
        /// Tests that library can be accessed.
        /// </summary>
        /// <returns></returns>
        public bool CheckAccessToLibrary()
        {
            // Only checks that the folder exists; it creates no loaders.
            return _labelLibrary.CheckLibraryFolderExistance();
        }

        #endregion

        private void MyLabelsLibrary_Changed(object sender, EventArgs e)
        {
            _logger.Log("Library folder moved, reconnecting database", Category.Info, Priority.None);
            // The new loader replaces the old one unconditionally, so later queries go to the
            // reconnected database.
            _myLabelsLoader = new DbLabelLoader(_labelLibrary.OpenMyLabelsDatabase, false, _printerManagementService, _logger);
            // _myLabelsFolder is null until GetTopLevelDirectories has completed, in which case
            // there is no folder entry to update. Handing the new loader to the existing folder entry lets
            // references already held to that folder keep working.
            _myLabelsFolder?.ChangeLoader(_myLabelsLoader);
        }
    }
}
