/*
 * A hazard class identified by id and code, whose name and family come from text that is loaded
 * per language through the localization provider.
 */
using TalbeRia.GHSWizard.DataAccess;
using Prism.Mvvm;
using System.Threading.Tasks;

namespace TalbeRia.GHSWizard.Models
{
	public class HazardClass : BindableBase, IGhsLocalizable
	{
		public HazardClass(int id, string hazardClassCode)
		{
			ID = id;
			Code = hazardClassCode;
		}

		public int ID { get; }

		public string Code { get; }

        public Language CurrentLanguage { get; private set; }


        public string Name => _hazardClassText?.HazardClassName;

		public string Family => _hazardClassText?.HazardClassFamily;

        private HazardClassText _hazardClassText;

        public IGhsLocalizationProvider LocalizationProvider { get; set; }

        public Task SetCurrentLanguage(Language language)
		{
			if (CurrentLanguage == language)
				return Task.CompletedTask;

            // Name, Family and CurrentLanguage change only after the load completes, and all three
            // notifications follow the swap of the text. If the load fails, Result rethrows, the
            // returned task faults and nothing changes.
            return LocalizationProvider.GetLocalizedContent(language, this)
			    .ContinueWith(antc =>
			    {
			        _hazardClassText = antc.Result;

			        CurrentLanguage = language;
			        RaisePropertyChanged(nameof(Name));
			        RaisePropertyChanged(nameof(Family));
			        RaisePropertyChanged(nameof(CurrentLanguage));
			    });
        }
    }
}
