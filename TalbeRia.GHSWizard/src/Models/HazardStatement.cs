/*
 * A hazard statement with a fixed code, whose text is loaded per language through the localization
 * provider, following the same switching pattern as the hazard class.
 */
using TalbeRia.GHSWizard.DataAccess;
using Prism.Mvvm;
using System.Threading.Tasks;

namespace TalbeRia.GHSWizard.Models
{
	public class HazardStatement : BindableBase, IGhsLocalizable
	{
		public HazardStatement(int id, string hazardStatementCode)
		{
			HazardStatementID = id;
			HazardStatementCode = hazardStatementCode;
		}

		public int HazardStatementID { get; }

		public string HazardStatementCode { get; }

        public Language CurrentLanguage { get; private set; }

		/// <summary>
		/// Null until the first load finishes.
		/// </summary>
		public string HazardStatementText => _hazardStatementText?.Text;

        private HazardStatementText _hazardStatementText;

        public IGhsLocalizationProvider LocalizationProvider { get; set; }


        public Task SetCurrentLanguage(Language languageCode)
		{
			// Compares by reference. The first call, made while CurrentLanguage is still null,
			// always loads, and LocalizationProvider must be set by then.
			if (CurrentLanguage == languageCode)
				return Task.CompletedTask;

		    return LocalizationProvider.GetLocalizedContent(languageCode, this)
		        .ContinueWith(antc =>
		        {
		            _hazardStatementText = antc.Result;

		            CurrentLanguage = languageCode;
		            RaisePropertyChanged(nameof(HazardStatementText));
		            RaisePropertyChanged(nameof(CurrentLanguage));
		        });
        }
    }
}
