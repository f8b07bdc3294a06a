/*
 * Splits a precautionary statement's text at "<!>" delimiters into plain-text presenters and
 * editable required-field presenters, one set per language. Every language loaded so far stays in
 * a single list, and a filtered collection view shows only the presenters of the current Language.
 * Language changes are queued through a task chain so that loads never overlap. BuildModels later
 * turns the filled-in required fields of every loaded language into
 * AdditionalPrecautionaryStatementText records.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows.Data;
using TalbeRia.GHSWizard.Models;
using TalbeRia.GHSWizard.Properties;
using Prism.Commands;
using Prism.Interactivity.InteractionRequest;
using Prism.Mvvm;
using Prism.Regions;

namespace TalbeRia.GHSWizard.ViewModels
{
    public class ProductPrecautionaryStatementViewModel : BindableBase
    {
        private readonly ProductPrecautionaryStatement _statement;

        /// <summary>
        /// Holds presenters for every language loaded so far; it is never cleared, so switching
        /// back to a language reuses its presenters and keeps its edits.
        /// </summary>
        private readonly ICollection<StatementPresenter> _statementPresenters;
        /// <summary>
        /// A plain List raises no change notifications, so this view only picks up new presenters
        /// when Refresh is called.
        /// </summary>
        private readonly ICollectionView _details;

        private TextLanguage _language;

        // Completes when the most recently started language load has finished; loads run one after another.
        private Task _languageLoad = Task.FromResult(true);

        public ProductPrecautionaryStatementViewModel(ProductPrecautionaryStatement statement)
        {
            _statement = statement;

            _statementPresenters = new List< StatementPresenter>();

            _details = CollectionViewSource.GetDefaultView(_statementPresenters);
            _details.Filter = DetailsFilter;
        }

        /// <summary>
        /// TextLanguage does not override Equals, so this compares references: a presenter is shown
        /// only when it was created with the same TextLanguage instance that is current.
        /// </summary>
        private bool DetailsFilter(object obj)
        {
            return (obj as StatementPresenter).Language == Language;
        }

        public ProductPrecautionaryStatement Statement
        {
            get
            {
                return _statement;
            }
        }

        public ICollectionView StatementPresenters
        {
            get
            {
                return _details;
            }
        }

        /// <summary>
        /// The language of the statement text.
        /// </summary>
        public TextLanguage Language
        {
            get
            {
                return _language;
            }
            set
            {
                if (SetProperty(ref _language, value))
                    LanguageChanged(value);
            }
        }

        public IEnumerable<AdditionalPrecautionaryStatementText> BuildModels()
        {
            // Groups by TextLanguage reference. If one language has fields "" and "x", both are
            // emitted, the empty one included; a language whose fields are all empty emits
            // nothing.
            foreach (var group in _statementPresenters.OfType<RequiredFieldPresenter>().GroupBy(p => p.Language))
            {
                // Skip languages where no field was filled in.
                if (!group.All(c => c.IsEmpty))
                {
                    foreach (var required in group)
                    {
                        yield return new AdditionalPrecautionaryStatementText(
                            _statement.PrecautionaryStatement.PrecautionaryStatementID,
                            required.Language.Language?.Id,
                            _statement.Product.ID,
                            required.RequiredField,
                            required.PlaceholderIndex);
                    }
                }
            }
        }

        private async void LanguageChanged(TextLanguage language)
        {
            // The new task is stored before awaiting the previous one, so a later change waits for
            // this one. Switching to A and then quickly to B makes B's load start only after A's
            // has finished.
            var previousLoad = _languageLoad;
            var currentLoad = new TaskCompletionSource<bool>();
            _languageLoad = currentLoad.Task;
            await previousLoad;

            try
            {
                // Prevents a language that was already loaded from getting a second set of
                // presenters.
                if (_statementPresenters.Any(c => c.Language == language))
                {
                    // View model is already reloaded for language. Return without reload.
                    return;
                }

                // A null Language falls back to Models.Language.Default; the statement text and
                // AdditionalText are read only after this completes.
                await _statement.SetCurrentLanguage(language.Language ?? Models.Language.Default);

                var tokenizer = new StringTokenizer(
                    _statement.PrecautionaryStatement.PrecautionaryStatementText,
                    "<!>");

                // Counts delimiters, so the nth delimiter takes the nth AdditionalText entry. With
                // two delimiters and one entry, field 0 gets that entry's text and field 1 starts
                // empty.
                int requiredFieldIndex = 0;
                foreach (var token in tokenizer.GetTokens())
                {
                    if (token.IsDelimiter)
                    {
                        var text = string.Empty;
                        if (_statement.AdditionalText != null && _statement.AdditionalText.Count() > requiredFieldIndex)
                            text = _statement.AdditionalText.ElementAt(requiredFieldIndex).Text;

                        _statementPresenters.Add(new RequiredFieldPresenter(language, requiredFieldIndex) { RequiredField = text });
                        requiredFieldIndex++;
                    }
                    else
                    {
                        _statementPresenters.Add(new TextPresenter(language, token.Text));
                    }
                }

                // Needed because the underlying List does not notify the view of the added
                // presenters.
                _details.Refresh();
            }
            finally
            {
                // Runs even if loading throws, so later language changes waiting on this task are
                // not blocked.
                currentLoad.SetResult(true);
            }
        }
    }

    /// <summary>
    /// Base for the pieces of a tokenized statement, each tied to the TextLanguage it was built
    /// for, which the view filter compares against.
    /// </summary>
    public class StatementPresenter
    {
        readonly TextLanguage _language;

        public StatementPresenter(TextLanguage language)
        {
            _language = language;
        }

        public TextLanguage Language
        {
            get
            {
                return _language;
            }
        }
    }

    public class TextPresenter : StatementPresenter
    {
        private readonly string _text;

        public TextPresenter(TextLanguage language, string text)
            : base(language)
        {
            _text = text;
        }

        public string Text
        {
            get
            {
                return _text;
            }
        }
    }

    /// <summary>
    /// An editable blank in the statement; PlaceholderIndex is its position among the delimiters
    /// and is passed on to the built model.
    /// </summary>
    public class RequiredFieldPresenter : StatementPresenter
    {
        private readonly int _placeholderIndex;
        private string _requiredField;

        public RequiredFieldPresenter(TextLanguage language, int placeholderIndex)
            : base(language)
        {
            _placeholderIndex = placeholderIndex;
        }

        public string RequiredField
        {
            get
            {
                return _requiredField;
            }
            set
            {
                _requiredField = value;
            }
        }

        public int PlaceholderIndex
        {
            get
            {
                return _placeholderIndex;
            }
        }

        /// <summary>
        /// Treats both null and "" as not filled in; BuildModels uses this to drop languages that
        /// have no input.
        /// </summary>
        public bool IsEmpty
        {
            get
            {
                return string.IsNullOrEmpty(RequiredField);
            }
        }
    }

    public class AdditionalPrecautionaryStatementsFillRequest : Confirmation
    {
        public IReadOnlyCollection<ProductPrecautionaryStatement> ProductPrecautionaryStatements { get; set; }
    }

    public class TextLanguage
    {
        private readonly Language _language;

        public TextLanguage(Language language)
        {
            _language = language;
        }

        public Language Language
        {
            get
            {
                return _language;
            }
        }

        /// <summary>
        /// A TextLanguage without a Language stands for all languages and shows the localized "All"
        /// text.
        /// </summary>
        public override string ToString()
        {
            if (_language == null)
                return Resources.AdditionalPrecautionaryStatementsTextView_Language_All;

            return _language.Name;
        }
    }
}
