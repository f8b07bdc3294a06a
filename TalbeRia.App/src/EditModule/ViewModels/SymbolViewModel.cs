/*
 * Backs the symbol picker. It loads all symbols from the printer service asynchronously and
 * derives a sorted list of categories from them. Changes to the category, the search text or the
 * search context each rebuild Symbols through UpdateFilter. An empty search shows the current
 * category; otherwise names are matched case-insensitively, either within that category or across
 * all symbols. Each new request resets the picker, and on confirmation the chosen symbol is
 * written into the request.
 */
namespace TalbeRia.App.EditModule.ViewModels
{
    using TalbeRia.App.Model;
    using TalbeRia.App.Properties;
    using TalbeRia.Infrastructure;
    using TalbeRia.Infrastructure.Model;
    using TalbeRia.Shared;
    using Prism.Interactivity.InteractionRequest;
    using System;
    using System.Collections.Generic;
    using System.Linq;

    public class SymbolViewModel : CancellableNotificationViewModelBase<SymbolSelectInteractionRequest>
    {
        /// <summary>
        /// Null until GetAvailableSymbols completes; the continuation then fills it and the
        /// category list.
        /// </summary>
        private IReadOnlyCollection<DatabaseSymbolInfo> allSymbols;
        private IReadOnlyCollection<DatabaseSymbolInfo> symbols;
        /// <summary>
        /// Subset of allSymbols for the selected category, rebuilt when the category changes; it
        /// serves as the unfiltered list and as the search scope for CurrentCategory.
        /// </summary>
        private IReadOnlyCollection<DatabaseSymbolInfo> symbolsOfCurrentCategory;
        private DatabaseSymbolInfo selectedSymbol;
        private IReadOnlyCollection<string> symbolCategories;
        private readonly IEnumerable<Tuple<SearchContext, string>> searchContexts;
        private string selectedCategory;
        private string searchText;
        private SearchContext searchContext;

        public SymbolViewModel(IPrinterManagementService printerService)
        {
            // Pairs each search mode with its display text for the UI.
            searchContexts = new[]
            {
                Tuple.Create(SearchContext.CurrentCategory, Resources.SymbolView_Search_CurrentCategory),
                Tuple.Create(SearchContext.All, Resources.SymbolView_Search_All)
            };

            printerService.GetAvailableSymbols().ContinueWith(c =>
            {
                allSymbols = c.Result;

                // Duplicates are removed before sorting, e.g. Flags, Arrows, Flags becomes Arrows,
                // Flags.
                SymbolCategories = allSymbols.Select(t => t.Category).Distinct().OrderBy(n => n).ToArray();
            });

            SelectedSearchContext = SearchContext.All;
        }

        public IEnumerable<Tuple<SearchContext, string>> AvailableSearchContexts
        {
            get { return searchContexts; }
        }

        public IReadOnlyCollection<DatabaseSymbolInfo> Symbols
        {
            get { return symbols; }
            private set
            {
                SetProperty(ref symbols, value, nameof(Symbols));
            }
        }

        public IReadOnlyCollection<string> SymbolCategories
        {
            get { return symbolCategories; }
            private set
            {
                SetProperty(ref symbolCategories, value, nameof(SymbolCategories));
            }
        }

        public string SelectedCategory
        {
            get { return selectedCategory; }
            set
            {
                if (SetProperty(ref selectedCategory, value, nameof(SelectedCategory)))
                {
                    // Exact, case-sensitive match on Category; a category that no symbol has
                    // yields an empty list.
                    symbolsOfCurrentCategory = allSymbols.Where(t => t.Category == value).ToArray();
                    // Apply filtering
                    UpdateFilter(searchText, searchContext);
                }
            }
        }

        public SearchContext SelectedSearchContext
        {
            get { return searchContext; }
            set
            {
                if (SetProperty(ref searchContext, value, nameof(SelectedSearchContext)))
                {
                    UpdateFilter(searchText, value);
                }
            }
        }

        public string SearchText
        {
            get { return searchText; }
            set
            {
                if (SetProperty(ref searchText, value, nameof(SearchText)))
                {
                    UpdateFilter(value, searchContext);
                }
            }
        }

        public DatabaseSymbolInfo SelectedSymbol
        {
            get { return selectedSymbol; }
            set
            {
                SetProperty(ref selectedSymbol, value, nameof(SelectedSymbol));
            }
        }

        protected override void OnRequestChanged(SymbolSelectInteractionRequest newNotification)
        {
            ResetUI();
        }

        protected override void BeforeFinishInteraction(SymbolSelectInteractionRequest request)
        {
            // A cancelled dialog leaves the request's SelectedSymbol as it was.
            if (!request.Confirmed)
            {
                return;
            }

            request.SelectedSymbol = selectedSymbol;
        }

        private void UpdateFilter(string searchString, SearchContext context)
        {
            // An empty search shows the whole current category whatever the search context.
            if (string.IsNullOrEmpty(searchString))
            {
                // Reset the filter
                Symbols = symbolsOfCurrentCategory;
            }
            else
            {
                // Filter based on search text
                var searchCollection = context == SearchContext.CurrentCategory
                    ? symbolsOfCurrentCategory : allSymbols;

                // Substring match that ignores case under the invariant culture, e.g. "arr"
                // matches both "Arrow" and "Barrel".
                Symbols = searchCollection
                    .Where(p => p.Name.IndexOf(searchString, StringComparison.InvariantCultureIgnoreCase) >= 0).ToArray();
            }
        }

        private void ResetUI()
        {
            // Picks the alphabetically first category, or null while the categories have not
            // loaded; a change here also rebuilds the category subset and refilters.
            SelectedCategory = SymbolCategories?.FirstOrDefault();
            SearchText = string.Empty;
            SelectedSymbol = null;
            // Each setter refilters only when its value changes, so the final Symbols depends on
            // which of these four assignments actually differ from the current state.
            SelectedSearchContext = SearchContext.All;
        }
    }
}
