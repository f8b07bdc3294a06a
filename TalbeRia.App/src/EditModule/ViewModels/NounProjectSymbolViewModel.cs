/*
 * Searches an icon service in a cancellable dialog and lets the user pick an icon as a symbol.
 * Search replaces the Icons list with results. LoadMore appends further results to that list,
 * passing the current list size along. Selecting an icon starts an SVG download that stores the
 * pending symbol. The symbol is handed to the request only when the dialog is confirmed. Service
 * and download failures are caught and logged, and the async void handlers never let them escape.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net;
using TalbeRia.Infrastructure.Model;
using TalbeRia.Shared;
using NounSharp;
using NounSharp.Models;
using Prism.Commands;
using Prism.Logging;
using System.Windows.Input;

namespace TalbeRia.App.EditModule.ViewModels
{
    public class NounProjectSymbolViewModel : CancellableNotificationViewModelBase<SymbolSelectInteractionRequest>
    {
        private readonly INounProjectService nounProjectService;
        private readonly ILoggerFacade logger;
        private readonly ICommand searchCommand;
        private readonly ICommand loadMoreCommand;

        private ObservableCollection<Icon> icons;
        private Icon selectedIcon;
        private string searchTerm;
        private bool nothingFound;
        private bool hasMore;
        private SymbolInfo symbol;


        public NounProjectSymbolViewModel(INounProjectService nounProjectService, ILoggerFacade logger)
        {
            this.nounProjectService = nounProjectService;
            this.logger = logger;
            searchCommand = new DelegateCommand(Search);
            loadMoreCommand = new DelegateCommand(LoadMore);
        }

        public ICommand SearchCommand
        {
            get
            {
                return searchCommand;
            }
        }

        public ICommand LoadMoreCommand
        {
            get
            {
                return loadMoreCommand;
            }
        }

        public ObservableCollection<Icon> Icons
        {
            get { return icons; }
            private set { SetProperty(ref icons, value); }
        }

        public string SearchTerm
        {
            get { return searchTerm; }
            set { SetProperty(ref searchTerm, value); }
        }

        public Icon SelectedIcon
        {
            get { return selectedIcon; }
            set
            {
                // SetProperty reports true only for a changed value, so reselecting the current
                // icon does not download again.
                if (SetProperty(ref selectedIcon, value))
                {
                    SelectSymbol(value);
                }
            }
        }

        public bool NothingFound
        {
            get { return nothingFound; }
            private set { SetProperty(ref nothingFound, value); }
        }

        public bool HasMore
        {
            get { return hasMore; }
            private set { SetProperty(ref hasMore, value); }
        }

        protected override void OnRequestChanged(SymbolSelectInteractionRequest newNotification)
        {
            // Each new request starts with an empty search, no results and no pending symbol.
            SearchTerm = string.Empty;
            Icons = null;
            symbol = null;
            NothingFound = false;
        }

        protected override void BeforeFinishInteraction(SymbolSelectInteractionRequest request)
        {
            if (!request.Confirmed)
            {
                return;
            }

            // The symbol is null if nothing was selected or the download has not yet completed.
            request.SelectedSymbol = symbol;
        }

        private async void Search()
        {
            // An empty term is reported as "nothing found" without calling the service.
            if (string.IsNullOrEmpty(SearchTerm))
            {
                NothingFound = true;
                return;
            }
            NothingFound = false;

            IEnumerable<Icon> results;
            try
            {
                results = await this.nounProjectService.GetIconsAsync(searchTerm, true);
                // HasMore is set after every successful search whatever the result count, and it
                // is what enables LoadMore.
                HasMore = true;
            }
            catch (Exception ex)
            {
                // On failure the list is cleared, but NothingFound stays false, so the view shows
                // neither results nor a "nothing found" state.
                Icons = null;
                this.logger.Log("NounProject Error:" + ex.Message, Category.Exception, Priority.None);
                return;
            }

            // Icons without a URL are dropped because SelectSymbol downloads from IconUrl. A null
            // result leaves Icons null, which NothingFound reports as true.
            Icons = results == null ? null : new ObservableCollection<Icon>(results.Where(c => c.IconUrl != null));
            NothingFound = Icons == null || !Icons.Any();
        }

        private async void LoadMore()
        {
            // Loading more needs a term, the HasMore flag and at least one listed icon from a
            // previous search.
            if (string.IsNullOrEmpty(SearchTerm) || !HasMore || Icons == null || !Icons.Any())
                return;

            IEnumerable<Icon> results;
            try
            {
                // The count of icons already listed is passed along, for example 48 after a first
                // page that kept 48 icons.
                results = await this.nounProjectService.GetIconsAsync(searchTerm, true, null, Icons.Count());
            }
            catch (Exception ex)
            {
                this.logger.Log("NounProject Error:" + ex.Message, Category.Exception, Priority.None);
                return;
            }

            // The same URL filter as Search is applied. An empty or null batch leaves the list
            // untouched.
            results = results?.Where(c => c.IconUrl != null);
            if (results != null && results.Any())
                Icons.AddRange(results);
        }

        private async void SelectSymbol(Icon icon)
        {
            try
            {
                using (WebClient wc = new WebClient())
                {
                    var svgFile = await wc.DownloadStringTaskAsync(icon.IconUrl);
                    // This check discards a stale download. For example, if icon A is selected and
                    // then icon B, and A's SVG arrives after B's, A's result is dropped and does
                    // not overwrite the symbol.
                    if (ReferenceEquals(icon, selectedIcon))
                        symbol = new SymbolInfo(svgFile);
                }
            }
            catch (Exception e)
            {
                // Download failures are only logged, and the selection stays as it is.
                this.logger.Log("Error downloading svg file from:" + e.Message, Category.Exception, Priority.None);
            }
        }
    }
}
