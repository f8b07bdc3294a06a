using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using TalbeRia.GHSWizard.DataAccess;
using Prism.Mvvm;

namespace TalbeRia.GHSWizard.Models
{
    /// <summary>
    /// Represents a precautionary statement assigned to a product.
    /// </summary>
    public class ProductPrecautionaryStatement : BindableBase, IGhsLocalizable
    {
        /// <summary>
        /// Links a product to a precautionary statement and holds the product's placeholder texts
        /// for the current language.
        /// </summary>
        private readonly Product _product;
        private readonly PrecautionaryStatement _statement;
        private Language _currentLanguage;
        private ICollection<AdditionalPrecautionaryStatementText> _additionalText;
        private string _fullPrecautionaryStatementText;
        private IGhsLocalizationProvider _localizationProvider;

        public ProductPrecautionaryStatement(Product product, PrecautionaryStatement statement)
        {
            _product = product;
            _statement = statement;
        }

        /// <summary>
        /// The product represented by this object.
        /// </summary>
        public Product Product => _product;

        /// <summary>
        /// The product underlying precautionary statement.
        /// </summary>
        public PrecautionaryStatement PrecautionaryStatement => _statement;

        /// <summary>
        /// The localization of the text containing placeholder replacements of the product's underlying precautionary statement.
        /// Will be null if the underlying precautionary statement does not need any additional text definitions.
        /// </summary>
        public IEnumerable<AdditionalPrecautionaryStatementText> AdditionalText => _additionalText;

        /// <summary>
        /// The current language beeing set for this instance.
        /// </summary>
        public Language CurrentLanguage => _currentLanguage;

        /// <summary>
        /// Gets or sets the localization provider
        /// </summary>
        public IGhsLocalizationProvider LocalizationProvider
        {
            get => _localizationProvider;
            set => _localizationProvider = value;
        }

        /// <summary>
        /// The localized precautionary statement text of the underlying precautionary statement containing all necessary modifications of the triggered replacements.
        /// </summary>
        public string FullPrecautionaryStatementText => _fullPrecautionaryStatementText;

        /// <summary>
        /// Gets a value indicating whether this <see cref="ProductPrecautionaryStatement"/> needs additional text.
        /// </summary>
        public bool NeedsAdditionalText
        {
            get
            {
                if (!_statement.NeedsAdditionalText)
                {
                    return false;
                }

                // Text is still needed when none is present or when the count does not match the
                // statement's blank spaces.
                return _additionalText is null || _additionalText.Count == 0 || (_statement.BlankSpacesCount != _additionalText.Count);
            }
        }

        /// <summary>
        /// Adds an additional precautionary statement text.
        /// </summary>
        /// <param name="text">The text.</param>
        public void AddAdditionalPrecautionaryStatementText(AdditionalPrecautionaryStatementText text)
        {
            // The list is created lazily, so AdditionalText stays null until the first add or
            // language load.
            if (_additionalText == null)
            { // this is the first time for this instance to get additional text
                _additionalText = new List<AdditionalPrecautionaryStatementText>();
            }
            _additionalText.Add(text);
        }

        /// <summary>
        /// Sets the current language of this instance. The language will also be applied to the underlying precautionary statement object.
        /// </summary>
        public Task SetCurrentLanguage(Language language)
        {
            // Setting the same language again does no work and raises no notifications.
            if (_currentLanguage == language)
                return Task.CompletedTask;

            var setLanguageTask = _statement.SetCurrentLanguage(language);
            var setTextTask = Task.CompletedTask;
            if (PrecautionaryStatement.NeedsAdditionalText)
            {
                // Needs LocalizationProvider set beforehand. The loaded texts replace any added
                // earlier.
                setTextTask = LocalizationProvider.GetLocalizedContent(language, this)
                   .ContinueWith(antc =>
                   {
                       // The language is recorded only after the texts are loaded, so a failed
                       // load leaves the old language in place.
                       _currentLanguage = language;
                       _additionalText = antc.Result.ToList();
                   });
            }
            else
            {
                _currentLanguage = language;
            }

            // The full text is built only after both the statement's language and the placeholder
            // texts are in place, because it needs both.
            return Task.WhenAll(setLanguageTask, setTextTask).ContinueWith(antc =>
            {
               antc.GetAwaiter().GetResult();
               _fullPrecautionaryStatementText = GetPrecautionaryStatementText();
               RaisePropertyChanged("PrecautionaryStatement");
               RaisePropertyChanged(nameof(FullPrecautionaryStatementText));
            });
        }

        private string GetPrecautionaryStatementText()
        {
            if (!_statement.NeedsAdditionalText || _additionalText == null || !_additionalText.Any())
            {
                return _statement.PrecautionaryStatementText;
            }

            // Each "<!>" marker becomes a numbered format item, e.g. "Keep at <!> in <!>" becomes
            // "Keep at {0} in {1}".
            var tokenizer = new StringTokenizer(_statement.PrecautionaryStatementText, Properties.Strings.BlankSpace);
            var sb = new StringBuilder();
            var i = 0;
            foreach (var token in tokenizer.GetTokens())
            {
                if (token.IsDelimiter)
                {
                    sb.Append("{");
                    sb.Append(i++);
                    sb.Append("}");
                }
                else
                {
                    sb.Append(token.Text);
                }
            }

            // Braces already in the statement text would be taken as format items.
            var format = sb.ToString();

            // Texts are matched to placeholders by PlaceholderIndex, not by the order they were
            // added. Placeholders without a text keep their "<!>" marker.
            var args = _additionalText.OrderBy(c => c.PlaceholderIndex).Select(c => c.Text)
                .Concat(Enumerable.Repeat(Properties.Strings.BlankSpace, Math.Max(0, i - _additionalText.Count))).ToArray();
            return string.Format(format, args);
        }
    }
}
