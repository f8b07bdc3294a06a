using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using TalbeRia.App.Model;
using TalbeRia.App.Properties;
using TalbeRia.Infrastructure;
using TalbeRia.Infrastructure.Model;
using TalbeRia.Infrastructure.ViewModels;
using TalbeRia.Shared;
using Prism.Commands;
using Prism.Interactivity.InteractionRequest;
using Prism.Logging;
using Prism.Modularity;
using Prism.Regions;
using Prism.Events;
using System.ComponentModel;

namespace TalbeRia.App.ApplicationModule.ViewModels
{
    /// <summary>
    /// Manages the local label library
    /// </summary>
    /// <seealso cref="TalbeRia.Infrastructure.ViewModels.HeaderedViewModel" />
    public class LabelLibraryViewModel : HeaderedViewModel
    {
        private readonly IPrinterManagementService _printerManagementService;
        private readonly IModuleManager _moduleManager;
        private readonly IxtaVexLibraryService _labelLibraryService;
        private readonly IxtaVexManagementService _labelService;
        private string _searchText;
        private SearchContext _searchContext;
        private SortContext _sortContext;
        private int _searchVersion;
        private readonly ILoggerFacade _logger;
        private readonly ICommand _setSelectedItem;
        private readonly ICommand _editLabel;
        private readonly ICommand _deleteLabel;
        private readonly ICommand _printLabel;
        private readonly InteractionRequest<Notification> _notificationRequest;
        private readonly InteractionRequest<Confirmation> _confirmationRequest;
        private IReadOnlyCollection<LabelLibraryDirectoryEntry> _labelCategories;
        private IReadOnlyCollection<LabelLibraryDirectoryEntry> _labelCategoriesSave;
        private LabelLibraryDirectoryEntry _selectedCategory;
        private LabelLibraryDirectoryEntry _lastSelectedCategory;
        private IxtaVexLibraryItem _selectedItem;
        private readonly IEnumerable<Tuple<SearchContext, string>> _availableSearchContexts;
        private readonly IEnumerable<SortContext> _availableSortContexts;
        private readonly IAppTracker _appTracker;
        private readonly IEventAggregator _eventAggregator;

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="LabelLibraryViewModel" /> class.
        /// </summary>
        /// <param name="regionManager">The region manager.</param>
        /// <param name="moduleManager">The module manager.</param>
        /// <param name="labelLibraryService">The label library service.</param>
        /// <param name="labelService">The label service.</param>
        /// <param name="logger">The logger.</param>
        public LabelLibraryViewModel(IRegionManager regionManager, IModuleManager moduleManager, IxtaVexLibraryService labelLibraryService,
            IxtaVexManagementService labelService, ILoggerFacade logger, IAppTracker appTracker, IPrinterManagementService printerManagementService,
            SupplyBrowser supplyBrowser, IEventAggregator eventAggregator) :
            base(regionManager)
        {
            _moduleManager = moduleManager;
            _labelLibraryService = labelLibraryService;
            _labelService = labelService;
            _printerManagementService = printerManagementService;
            _logger = logger;
            _appTracker = appTracker;
            _eventAggregator = eventAggregator;
            _notificationRequest = new InteractionRequest<Notification>();
            _confirmationRequest = new InteractionRequest<Confirmation>();
            _setSelectedItem = new DelegateCommand<IxtaVexLibraryItem>(SetSelectedItem);
            // ObservesProperty re-queries CanExecute whenever SelectedItem changes, so the buttons
            // follow the selection without manual notification.
            _editLabel = new DelegateCommand(EditLabel, CanEditLabel).ObservesProperty(() => SelectedItem);
            _printLabel = new DelegateCommand(ExecutePrintLabelCommand, CanExecutePrintLabelCommand).ObservesProperty(() => SelectedItem);
            _deleteLabel = new DelegateCommand(ExecuteDeleteLabelCommand, CanExecuteDeleteLabelCommand).ObservesProperty(() => SelectedItem);
            _helpCommand = new DelegateCommand(ExecuteHelpCommand);

            // Each option pairs the scope value with its display text for the picker.
            _availableSearchContexts = new[]
           {
                Tuple.Create(SearchContext.CurrentCategory, Resources.LabelLibraryView_SearchContext_Current),
                Tuple.Create(SearchContext.All, Resources.LabelLibraryView_SearchContext_Entire)
           };

            // Two sort properties, each offered in both directions, give four fixed options.
            _availableSortContexts = new[]
            {
                   new SortContext(Opk6T1qnFNV4GxHmv3.Qm19YHbJZEuyMCJYE3.qxquqZ72xk(37114), ListSortDirection.Ascending, Resources.LabelLibraryView_SortContext_NameAsc),
                    new SortContext(Opk6T1qnFNV4GxHmv3.Qm19YHbJZEuyMCJYE3.qxquqZ72xk(37114), ListSortDirection.Descending, Resources.LabelLibraryView_SortContext_NameDesc),
                    new SortContext(Opk6T1qnFNV4GxHmv3.Qm19YHbJZEuyMCJYE3.qxquqZ72xk(37126), ListSortDirection.Ascending, Resources.LabelLibraryView_SortContext_CreationTimeOldest),
                    new SortContext(Opk6T1qnFNV4GxHmv3.Qm19YHbJZEuyMCJYE3.qxquqZ72xk(37126), ListSortDirection.Descending, Resources.LabelLibraryView_SortContext_CreationTimeNewest)
            };

            // The initial load starts here without waiting. Categories arrive later through the
            // LabelCategories change notification.
            UpdateAllLabels();
        }

        #endregion Constructor

        #region Public Properties

        /// <summary>
        /// Gets the error notification request used to indicate to the user that
        /// something went wrong in a prominent manner.
        /// </summary>
        public IInteractionRequest ErrorNotificationRequest
        {
            get { return _notificationRequest; }
        }

        /// <summary>
        /// Gets the delete confirmation request.
        /// </summary>
        /// <value>
        /// The delete confirmation request.
        /// </value>
        public IInteractionRequest DeleteConfirmationRequest
        {
            get { return _confirmationRequest; }
        }

        /// <summary>
        /// Gets the set selected item command.
        /// </summary>
        public ICommand SetSelectedItemCommand
        {
            get { return _setSelectedItem; }
        }

        /// <summary>
        /// Gets the edit label command.
        /// </summary>
        public ICommand EditLabelCommand
        {
            get { return _editLabel; }
        }

        /// <summary>
        /// Gets the delete label command.
        /// </summary>
        public ICommand DeleteLabelCommand
        {
            get { return _deleteLabel; }
        }

        /// <summary>
        /// Gets the print label command.
        /// </summary>
        public ICommand PrintLabelCommand
        {
            get { return _printLabel; }
        }

        /// <summary>
        /// Gets all the search context options that can be used to pick a scope for searching.
        /// </summary>
        public IEnumerable<Tuple<SearchContext, string>> AvailableSearchContexts
        {
            get { return _availableSearchContexts; }
        }

        /// <summary>
        /// Gets all the sort context options that can be used to provide a sort context for the search
        /// too
        /// </summary>
        public IEnumerable<SortContext> AvailableSortContexts
        {
            get { return _availableSortContexts; }
        }

        /// <summary>
        /// Gets or sets the selected sort context.
        /// </summary>
        public SortContext SelectedSortContext
        {
            get { return _sortContext; }
            set
            {
                // has it really changed?
                if (SetProperty(ref _sortContext, value, Opk6T1qnFNV4GxHmv3.Qm19YHbJZEuyMCJYE3.qxquqZ72xk(37154)))
                {
                    // Only the selected category is re-sorted. Other categories pick up the sort
                    // when they are selected.
                    ApplySortContext();
                }
            }
        }

        /// <summary>
        /// Gets or sets the selected search context.
        /// </summary>
        public SearchContext SelectedSearchContext
        {
            get { return _searchContext; }
            set
            {
                // has it really changed?
                if (SetProperty(ref _searchContext, value, Opk6T1qnFNV4GxHmv3.Qm19YHbJZEuyMCJYE3.qxquqZ72xk(30352)))
                {
                    // The new scope is combined with the current search text, so changing scope
                    // re-runs the same query.
                    UpdateSearchResults(_searchText, value);
                }
            }
        }

        /// <summary>
        /// Gets or sets the search text.
        /// </summary>
        public string SearchText
        {
            get { return _searchText; }
            set
            {
                // has it really changed?
                if (SetProperty(ref _searchText, value, Opk6T1qnFNV4GxHmv3.Qm19YHbJZEuyMCJYE3.qxquqZ72xk(30398)))
                {
                    // The new text is combined with the current scope. Setting the text to empty
                    // restores the full list.
                    UpdateSearchResults(value, _searchContext);
                }
            }
        }

        /// <summary>
        /// Gets the label categories currently available.
        /// </summary>
        public IReadOnlyCollection<LabelLibraryDirectoryEntry> LabelCategories
        {
            get { return _labelCategories; }
            set { SetProperty(ref _labelCategories, value, Opk6T1qnFNV4GxHmv3.Qm19YHbJZEuyMCJYE3.qxquqZ72xk(37196)); }
        }

        /// <summary>
        /// Gets or sets the selected category.
        /// </summary>
        public LabelLibraryDirectoryEntry SelectedCategory
        {
            get { return _selectedCategory; }
            set
            {
                if (SetProperty(ref _selectedCategory, value, Opk6T1qnFNV4GxHmv3.Qm19YHbJZEuyMCJYE3.qxquqZ72xk(30316)))
                {
                    // Clearing the selection also clears the search scope. A current-category
                    // search then passes null, the same scope as searching everything.
                    if (value == null)
                    {
                        _lastSelectedCategory = null;
                    }
                    else if (value.Id >= 0)
                    {
                        // Negative ids are not remembered as the last category. The search-results
                        // root is built with id -1, so selecting it leaves the previous real
                        // category as the scope for "current category" searches.
                        _lastSelectedCategory = value;
                    }
                    // Sorting is applied to the selected category itself, so each newly selected
                    // category gets the current sort context applied again.
                    ApplySortContext();
                }
            }
        }

        /// <summary>
        /// Gets or sets the selected item.
        /// </summary>
        public IxtaVexLibraryItem SelectedItem
		{
			get { return _selectedItem; }
			set
            {
                if (SetProperty(ref _selectedItem, value, Opk6T1qnFNV4GxHmv3.Qm19YHbJZEuyMCJYE3.qxquqZ72xk(37230)))
                {
                    // Items load lazily when first selected. A null selection, or an item already
                    // loaded, skips the load.
                    if (_selectedItem?.IsLoaded == false)
                    {
                        _selectedItem.Load();
                    }
                }
            }
        }
        #endregion Public Properties

        #region Public Methods

        public override void OnNavigatedTo(NavigationContext navigationContext)
        {
            base.OnNavigatedTo(navigationContext);
            // When the library is unreachable, the categories are cleared so that no stale list
            // remains, and the user is notified instead of a reload being attempted.
            if (!_labelLibraryService.CheckAccessToLibrary())
            {
                LabelCategories = null;
                _notificationRequest.Raise(new Notification { Title = Opk6T1qnFNV4GxHmv3.Qm19YHbJZEuyMCJYE3.qxquqZ72xk(30548), Content = new Exception("Access is not possible to the library path or the Pipe Managemnet System").Message });

            }
            else
            {
                // The library is reloaded on every navigation so that the list reflects changes
                // made on disk since the last visit.
                UpdateAllLabels();
            }
            _appTracker.TrackScreenView(Opk6T1qnFNV4GxHmv3.Qm19YHbJZEuyMCJYE3.qxquqZ72xk(37258));
        }

        #endregion Public Methods

        #region Command Implementations

        private void ExecuteDeleteLabelCommand()
        {
            // The checks are repeated at run time, so a stock or non-template selection does
            // nothing even if the command is invoked directly.
            if (!(SelectedItem is LabelLibraryTemplateEntry label) || label.IsStock)
            {
                return;
            }

            var confirmation = new Confirmation
            {
                Title = Resources.LabelLibraryView_Dialog_DeleteLabelTemplate_Title,
                Content = string.Format(Resources.LabelLibraryView_Dialog_DeleteLabelTemplate_Message, label.FileName)
            };

            // The callback runs after the dialog closes. Deletion happens only when the user
            // confirms.
            _confirmationRequest.Raise(confirmation, res =>
            {
                if (!res.Confirmed)
                {
                    return;
                }

                try
                {
                    label.Delete();
                }
                catch (Exception e)
                {
                    // A failed delete is only logged. The user gets no notification and the
                    // selection is left unchanged.
                    _logger.Log(string.Format(Resources.LabelLibraryView_Error_CannotDelete, label.Name, e.ToString()), Category.Exception, Priority.Medium);
                }
            });
        }

        /// <summary>
        /// Sets the selected item based on the passed command paramter.
        /// </summary>
        /// <param name="selected">The element that should be selected.</param>
        private void SetSelectedItem(IxtaVexLibraryItem selected)
        {
            SelectedItem = selected;
        }

        /// <summary>
        /// async void, because it is a command handler. The awaited load never throws because
        /// LoadTemplateFile catches everything.
        /// </summary>
        private async void EditLabel()
        {
            if (!(SelectedItem is LabelLibraryTemplateEntry label))
            {
                return;
            }

            // load the label template from file
            var template = await LoadTemplateFile(label.FullPath);
            // The template is resolved asynchronously before this call, so the selection may have
            // changed meanwhile. The entry captured at the start is used.
            ShowItemView(template, label);
        }

        private void ShowItemView(IxtaVexTemplate label, LabelLibraryTemplateEntry entry)
        {
            if (label == null)
            {
                return;
            }
            // The edit module must be loaded before navigating, or the edit view may not be
            // registered in the region.
            _moduleManager.LoadModule(ModuleNames.EditModule);

            // create our navigation parameters
            var parameters = new NavigationParameters
            {
                {Opk6T1qnFNV4GxHmv3.Qm19YHbJZEuyMCJYE3.qxquqZ72xk(25820), label},
                {Opk6T1qnFNV4GxHmv3.Qm19YHbJZEuyMCJYE3.qxquqZ72xk(32158), entry.IsStock},
                {Opk6T1qnFNV4GxHmv3.Qm19YHbJZEuyMCJYE3.qxquqZ72xk(25834), Opk6T1qnFNV4GxHmv3.Qm19YHbJZEuyMCJYE3.qxquqZ72xk(37294) + (entry.IsStock ?  Opk6T1qnFNV4GxHmv3.Qm19YHbJZEuyMCJYE3.qxquqZ72xk(37326) :  Opk6T1qnFNV4GxHmv3.Qm19YHbJZEuyMCJYE3.qxquqZ72xk(37314))}
            };

            // navigate to the label
            RegionManager.RequestNavigate(RegionNames.MainRegion, ViewNames.EditView, parameters);
        }

        /// <summary>
        /// Unlike ShowItemView, the stock flag is passed only through the combined string value,
        /// and no module is loaded first.
        /// </summary>
        private void ShowPrintView(IxtaVexTemplate label, LabelLibraryTemplateEntry entry)
        {
            if (label == null)
            {
                return;
            }

            // navigate to the label
            var parameters = new NavigationParameters
            {
				{Opk6T1qnFNV4GxHmv3.Qm19YHbJZEuyMCJYE3.qxquqZ72xk(25820), label },
                {Opk6T1qnFNV4GxHmv3.Qm19YHbJZEuyMCJYE3.qxquqZ72xk(25834), Opk6T1qnFNV4GxHmv3.Qm19YHbJZEuyMCJYE3.qxquqZ72xk(37294) + (entry.IsStock ?  Opk6T1qnFNV4GxHmv3.Qm19YHbJZEuyMCJYE3.qxquqZ72xk(37326) :  Opk6T1qnFNV4GxHmv3.Qm19YHbJZEuyMCJYE3.qxquqZ72xk(37314))}
            };
			RegionManager.RequestNavigate(RegionNames.MainRegion, ViewNames.PrintPreviewView, parameters);
		}

        private async void ExecutePrintLabelCommand()
        {
            if (!(SelectedItem is LabelLibraryTemplateEntry label))
            {
                return;
            }

            // load the label template from file
            var template = await LoadTemplateFile(label.FullPath);
            ShowPrintView(template, label);
        }


        /// <summary>
        /// All load exceptions are handled here. This lets the async void callers await it without
        /// unobserved exceptions escaping.
        /// </summary>
        private async Task<IxtaVexTemplate> LoadTemplateFile(string file)
        {
            // load the label template from file
            try
            {
                return await _labelService.LoadFromFile(file);
            }
            catch (Exception e)
            {
                _logger.Log(string.Format(Opk6T1qnFNV4GxHmv3.Qm19YHbJZEuyMCJYE3.qxquqZ72xk(39620), e), Category.Warn, Priority.Medium);

                _notificationRequest.Raise(new Notification
                                          {
                                              Title = Resources.LabelLibraryView_Dialog_ErrorLoadingFile_Title,
                                              Content = Resources.LabelLibraryView_Dialog_ErrorLoadingFile_Message
                                          });
                // Returning null signals failure to the callers. ShowItemView and ShowPrintView
                // ignore a null template, so no navigation happens after the error dialog.
                return null;
            }
        }

        /// <summary>
        /// Searches for labels to come up with labels that might match a search criteria
        /// </summary>
        /// <param name="searchCriteria">The search criteria.</param>
        /// <param name="searchContext">The search context.</param>
        private void UpdateSearchResults(string searchCriteria, SearchContext searchContext)
        {
            var version = ++_searchVersion;
            // is it empty?
            if (string.IsNullOrEmpty(searchCriteria))
            {
                // just revert back to the original label categories
                LabelCategories = _labelCategoriesSave;
                return;
            }
            // The continuation runs on the captured UI synchronization context because
            // SearchForTask assigns LabelCategories, which raises a change notification for bound
            // views. This method must therefore be called from the UI thread.
            _labelLibraryService.FindTemplates(searchCriteria,
                searchContext == SearchContext.CurrentCategory ? _lastSelectedCategory : null)
                // want the task to be updated on the UI thread
                .ContinueWith(t =>
                {
                    if (version == _searchVersion)
                    {
                        SearchForTask(t);
                    }
                }, TaskScheduler.FromCurrentSynchronizationContext());
        }

        private void SearchForTask(Task<IReadOnlyCollection<LabelLibraryTemplateEntry>> searchTask)
        {
            // we will just grab the results and toss them into a new root label library directory
            var searchResults = searchTask.Result;



            // Search results are wrapped in one synthetic root entry with id -1. The id marks it
            // as not a real category, and SelectedCategory relies on that.
            LabelCategories = new[]
            {
                new LabelLibraryDirectoryEntry(
                    Resources.LabelLibraryView_SearchResults,
                    null,
                    false,
                    searchResults,
                    -1)
            };
        }

        private void ApplySortContext()
        {
            // is it valid?
            if (_selectedCategory == null || _sortContext == null)
            {
                return;
            }

            // just sort away
            _selectedCategory.SortBy(_sortContext.CreateSortDescription());
        }

        /// <summary>
        /// Updates the displayed label categories, ensuring that the label library is kept in sync with
        /// whatever is currently on disk.
        /// </summary>
        private void UpdateAllLabels()
        {
            _labelLibraryService.GetTopLevelDirectories().ContinueWith(tsk =>
            {
                if (tsk.IsFaulted)
                {
                    _logger.Log(Opk6T1qnFNV4GxHmv3.Qm19YHbJZEuyMCJYE3.qxquqZ72xk(37366) + tsk.Exception?.ToString(), Category.Exception, Priority.Medium);

                }

                // An empty or null result is only logged. It is still assigned below, which leaves
                // the view with no categories.
                if (tsk.Result == null || tsk.Result.Count == 0)
                {
                    _logger.Log(Opk6T1qnFNV4GxHmv3.Qm19YHbJZEuyMCJYE3.qxquqZ72xk(37494) + tsk.Exception?.ToString(), Category.Exception, Priority.Medium);
                }

                // The display list and the saved copy are set together, so clearing the search
                // text later returns to this same result.
                LabelCategories = _labelCategoriesSave = tsk.Result;
            });
        }

        #endregion Command Implementations

        #region Other

        private void ExecuteHelpCommand()
        {
            ShowHelp(Opk6T1qnFNV4GxHmv3.Qm19YHbJZEuyMCJYE3.qxquqZ72xk(37340));

        }
        #endregion Other

        #region CanExecute Methods

        private bool CanEditLabel()
        {
            return SelectedItem is LabelLibraryTemplateEntry;
        }

        private bool CanExecutePrintLabelCommand()
        {
            return SelectedItem is LabelLibraryTemplateEntry;
        }

        private bool CanExecuteDeleteLabelCommand()
        {
            // A null selection counts as stock and is not deletable. Stock templates and
            // non-template entries are never deletable.
            return !(SelectedItem?.IsStock ?? true) && SelectedItem is LabelLibraryTemplateEntry;
        }

        #endregion CanExecute Methods

    }
    /// <summary>
    /// Provides the user with a way of sorting the label library
    /// </summary>
    public class SortContext
    {
        private readonly ListSortDirection _direction;
        private readonly string _propertyName;
        private readonly string _displayName;
        private readonly SortDescription _description;

        /// <summary>
        /// Initializes a new instance of the <see cref="SortContext" /> class.
        /// </summary>
        /// <param name="propertyName">The name of the property that should be sorted.</param>
        /// <param name="sortDirection">The direction of the sort.</param>
        /// <param name="displayName">The display name of the item.</param>
        public SortContext(string propertyName, ListSortDirection sortDirection, string displayName)
        {
            _propertyName = propertyName;
            _direction = sortDirection;
            _displayName = displayName;
            _description = new SortDescription(propertyName, _direction);
        }

        /// <summary>
        /// Returns a <see cref="System.String" /> that represents this instance.
        /// </summary>
        /// <returns>
        /// A <see cref="System.String" /> that represents this instance.
        /// </returns>
        public override string ToString()
        {
            return _displayName;
        }

        /// <summary>
        /// Creates a sort description.
        /// </summary>
        public SortDescription CreateSortDescription()
        {
            return _description;
        }
    }
}
