/*
 * Represents a hazard category that links a hazard class, an optional hazard statement, an
 * optional signal word and a collection of pictograms, and exposes its own localized name.
 * Switching the language also switches the hazard class and the signal word, and loads this
 * category's text through the localization provider. Change notifications are raised once that
 * text arrives. LocalizationProvider and HazardClass must both be assigned before the first
 * language switch.
 */
using TalbeRia.GHSWizard.DataAccess;
using Prism.Mvvm;
using System.Collections.ObjectModel;
using System.Threading.Tasks;

namespace TalbeRia.GHSWizard.Models
{
	public class HazardCategory : BindableBase, IGhsLocalizable
	{
		public HazardCategory(int id)
		{
			ID = id;
            // The collection is created once here and has no setter, so callers fill it through
            // Pictograms.
            _pictograms = new ObservableCollection<Pictogram>();
		}

		public int ID { get; }

        public Language CurrentLanguage { get; private set; }

		/// <summary>
		/// Null until a language has been loaded.
		/// </summary>
		public string CategoryName => _hazardCategoryText?.HazardCategoryName;

        private HazardCategoryText _hazardCategoryText;

        private IGhsLocalizationProvider _localizationProvider;

        public IGhsLocalizationProvider LocalizationProvider
        {
            get { return _localizationProvider; }
            set
            {
                _localizationProvider = value;
            }
        }

        private ObservableCollection<Pictogram> _pictograms;

        private HazardClass _hazardClass;

        private HazardStatement _hazardStatement;

        private SignalWord _signalWord;

		public HazardClass HazardClass
		{
			get
            {
                return _hazardClass;
            }
			set
            {
                SetProperty(ref _hazardClass, value);
            }
		}

		public HazardStatement HazardStatement
		{
			get
            {
                return _hazardStatement;
            }
			set
            {
                SetProperty(ref _hazardStatement, value);
            }
		}

        public SignalWord SignalWord
        {
            get
            {
                return _signalWord;
            }
            set
            {
                SetProperty(ref _signalWord, value);
            }
        }

        public System.Collections.Generic.ICollection<Pictogram> Pictograms
		{
			get
            {
                return _pictograms;
            }
		}

		/// <summary>
		/// The class and signal word are switched too, and the returned task completes only when
		/// their texts and this category's own text have loaded, so a caller that waits for it
		/// sees all three switched. HazardClass must be set, or the call throws; SignalWord may be
		/// null. HazardStatement is not switched here.
		/// </summary>
		public Task SetCurrentLanguage(Language language)
		{
			// This is a reference comparison, because Language does not overload ==, so a
			// different instance with the same Id still reloads. CurrentLanguage starts as null,
			// so the first call always loads.
			if (CurrentLanguage == language)
				return Task.CompletedTask;

		    var hazardClassTask = _hazardClass.SetCurrentLanguage(language);
		    var signalWordTask = _signalWord?.SetCurrentLanguage(language) ?? Task.CompletedTask;

		    var categoryTask = LocalizationProvider.GetLocalizedContent(language, this)
		        .ContinueWith(antc =>
		        {
		            // Reading Result rethrows a failed load. That faults this continuation and the
		            // combined task, and leaves the old text and the old CurrentLanguage in place.
		            _hazardCategoryText = antc.Result;

		            CurrentLanguage = language;
		            RaisePropertyChanged(nameof(CategoryName));
		            RaisePropertyChanged(nameof(CurrentLanguage));
		        });
		    return Task.WhenAll(hazardClassTask, signalWordTask, categoryTask);
        }

		public override string ToString()
		{
			// Before a language is loaded, the class name and CategoryName are null and appear
			// empty. A null HazardStatement leaves the code off the end.
			return $"{HazardClass.Name} - {CategoryName} {HazardStatement?.HazardStatementCode}";
		}
	}
}
