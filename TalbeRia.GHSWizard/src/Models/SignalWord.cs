/*
 * Holds a GHS signal word as an ID and a precedence rank, with its display text loaded per
 * language through an injected localization provider.
 */
using System.Threading.Tasks;
using TalbeRia.GHSWizard.DataAccess;
using Prism.Mvvm;

namespace TalbeRia.GHSWizard.Models
{
    public class SignalWord : BindableBase, IGhsLocalizable
    {
        private int id, precedence;
        private SignalWordText localizationInfo;
        private Language currentLanguage;

        public SignalWord(int id, int precedence)
        {
            this.id = id;
            this.precedence = precedence;
        }

        public int ID
        {
            get { return id; }
        }

        public int Precedence
        {
            get { return precedence; }
        }

        public Language CurrentLanguage
        {
            get { return currentLanguage; }
        }

        public string Word
        {
            get { return localizationInfo?.SignalWord; }
        }

        public Task SetCurrentLanguage(Language language)
        {
            if (currentLanguage == language)
                return Task.CompletedTask;

            // LocalizationProvider must be set before this call. If the lookup faults, reading
            // t.Result rethrows, so the returned task faults and Word and CurrentLanguage stay
            // unchanged. On success both changes are raised after the text is stored.
            return LocalizationProvider.GetLocalizedContent(language, this).ContinueWith(t =>
            {
                localizationInfo = t.Result;
                currentLanguage = language;
                RaisePropertyChanged(nameof(Word));
                RaisePropertyChanged(nameof(CurrentLanguage));
            });
        }

        public IGhsLocalizationProvider LocalizationProvider { get; set; }

        public override string ToString()
        {
            // Null until a language has been loaded.
            return Word;
        }
    }
}
