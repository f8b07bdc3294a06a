/*
 * A precautionary statement with a fixed code and a flag for needing additional text. Its wording
 * and its blank-space count come from text that is loaded per language through the localization
 * provider.
 */
using TalbeRia.GHSWizard.DataAccess;
using Prism.Mvvm;
using System.Threading.Tasks;

namespace TalbeRia.GHSWizard.Models
{
	public class PrecautionaryStatement : BindableBase, IGhsLocalizable
	{
		public PrecautionaryStatement(int id, string precautionaryStatementCode, bool needsAdditionalText)
		{
			PrecautionaryStatementID = id;
			PrecautionaryStatementCode = precautionaryStatementCode;
			NeedsAdditionalText = needsAdditionalText;
		}

		public int PrecautionaryStatementID { get; }

		public string PrecautionaryStatementCode { get; }

        public Language CurrentLanguage { get; private set; }

        public string PrecautionaryStatementText => _precautionaryStatementText?.Text;

		public bool NeedsAdditionalText { get; }

        /// <summary>
        /// Null until text is loaded; afterwards it is the count computed when that text object was
        /// built.
        /// </summary>
        public int? BlankSpacesCount => _precautionaryStatementText?.BlankSpacesCount;

        private PrecautionaryStatementText _precautionaryStatementText;

        public IGhsLocalizationProvider LocalizationProvider { get; set; }

        public Task SetCurrentLanguage(Language language)
        {
            if (CurrentLanguage == language)
                return Task.CompletedTask;

            // Only PrecautionaryStatementText and CurrentLanguage are announced, although
            // BlankSpacesCount reads the same swapped text. A failed load faults the returned task
            // and leaves the previous text in place.
            return LocalizationProvider.GetLocalizedContent(language, this)
                .ContinueWith(antc =>
                {
                    _precautionaryStatementText = antc.Result;

                    CurrentLanguage = language;
                    RaisePropertyChanged(nameof(PrecautionaryStatementText));
                    RaisePropertyChanged(nameof(CurrentLanguage));
                });
        }
    }

}
