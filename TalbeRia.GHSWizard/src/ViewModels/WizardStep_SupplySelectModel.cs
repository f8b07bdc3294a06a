using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;

using Prism.Commands;
using Prism.Events;
using Prism.Modularity;
using Prism.Regions;

using TalbeRia.Controls.Diagrams;
using TalbeRia.GHSWizard.DataAccess;
using TalbeRia.GHSWizard.Events;
using TalbeRia.GHSWizard.Models;
using TalbeRia.GHSWizard.Services;
using TalbeRia.Infrastructure;
using TalbeRia.Infrastructure.Model;
using TalbeRia.Shared;

namespace TalbeRia.GHSWizard.ViewModels
{
    /// <summary>
    /// Datenmodell für den Schritt 2 im GHS Assistenten.
    /// </summary>
    public class WizardStep_SupplySelectModel : WizardStepViewModel
    {
        /// <summary>
        /// Der RegionManager für die Weiterleitung zwischen den Seiten im Assistenten.
        /// </summary>
        private readonly IRegionManager _regionManager;

        /// <summary>
        /// Der ModuleManager für das Laden der Module.
        /// </summary>
        private readonly IModuleManager _moduleManager;

        /// <summary>
        /// Service für das Erzeugen der Etiketten
        /// </summary>
        private readonly IxtaVexManagementService _labelManagementService;

        /// <summary>
        /// Service für das Erzeugen und Löschen der aktuellen Etikette
        /// </summary>
        private readonly IxtaVexService _labelService;

        /// <summary>
        /// Kommando um die Vorschauseite aufzurufen
        /// </summary>
        private readonly ICommand _printPreviewCommand;

        /// <summary>
        /// Kommando um die Etikettenbearbeitungs-Seite aufzurufen
        /// </summary>
        private readonly ICommand _editLabelCommand;

        /// <summary>
        /// Enthält alle gefilterten Etiketten.
        /// </summary>
        private IReadOnlyCollection<GhsSupply> _supply = new GhsSupply[0];

        /// <summary>
        /// Enthält alle verfügbaren Sprachen.
        /// </summary>
        private IReadOnlyCollection<Language> _languages;

        /// <summary>
        /// Listet alle verfügbaren Etikettenarten auf.
        /// </summary>
        private IReadOnlyCollection<SupplyOrientation> _orientations;

        /// <summary>
        /// Listet alle verfügbaren Etikettengrößen auf.
        /// </summary>
        private IReadOnlyCollection<SupplyDimension> _sizes;

        /// <summary>
        /// Listet alle verfügbaren Etikettenoptionen auf.
        /// </summary>
        private IReadOnlyCollection<SupplyOption> _options;

        /// <summary>
        /// Listet alle verfügbaren Typen auf.
        /// </summary>
        private IReadOnlyCollection<SupplySensorType> _types;

        /// <summary>
        /// Das ausgewählte Etikettenart.
        /// </summary>
        private SupplySensorType _selectedType;

        /// <summary>
        /// Die ausgewählte Etikettenoption.
        /// </summary>
        private SupplyOption _selectedOption;

        /// <summary>
        /// Das ausgewählte Etikettenformat.
        /// </summary>
        private SupplyDimension _selectedSize;

        /// <summary>
        /// Die ausgewählte Etikettenausrichtung.
        /// </summary>
        private SupplyOrientation _selectedOrientation;

        /// <summary>
        /// Das ausgewählte Etikett.
        /// </summary>
        private GhsSupply _selectedSupply;

        /// <summary>
        /// Die ausgewählte Etikettensprache.
        /// </summary>
        private Language _selectedLanguage;

        /// <summary>
        /// Das ausgewählte Produkt.
        /// </summary>
        private Product _selectedProduct;

        /// <summary>
        /// Die aktuelle Etikette.
        /// </summary>
        private BrarelioLabelTemplate _label;

        /// <summary>
        /// Das im Designer dargestellte Etikett.
        /// </summary>
        private DiagramDocument _document;

        /// <summary>
        /// Gibt an, ob sich der SupplyButton gerade im Updatevorgang befindet.
        /// </summary>
        private bool _updatingSupplyButtons = false;

        /// <summary>
        /// Gibt an, ob sich das Typruppendropdown gerade im Updatevorgang befindet.
        /// </summary>
        private bool _updatingSupplyTypeSelection = false;

        /// <summary>
        /// Gibt an, ob die Diamanten-Option ausgewählt werden muss.
        /// </summary>
        private bool _diamondOptionSelectRequired = true;

        /// <summary>
        /// Gibt an (als Brush), wie der Hintergrund der gewählten Etikette aussieht.
        /// </summary>
        private Brush _surfaceBackground;

        /// <summary>
        /// Zählt die Etikettenanfragen; nur die Antwort der letzten wird übernommen.
        /// </summary>
        private int _labelRequest;

        /// <summary>
        /// Konstruktor. Initialisiert ein neues Datenmodell für die Steuerung der Vorschaudaten und die Seitennavigation innerhalb des Etikettenassistenten.
        /// </summary>
        /// <param name="regionManager">Der RegionManager für die Weiterleitung zwischen den Seiten im Assistenten.</param>
        /// <param name="productRepo">Product Repository</param>
        /// <param name="eventAggregator">Event Aggregator</param>
        public WizardStep_SupplySelectModel(IRegionManager regionManager, IModuleManager moduleManager, IGhsRepository productRepo, IEventAggregator eventAggregator, IxtaVexManagementService labelManagementService, IxtaVexService labelService)
        {
            _diamondOptionSelectRequired = true;
            _regionManager = regionManager;
            _moduleManager = moduleManager;
            _labelManagementService = labelManagementService;
            _labelService = labelService;

            eventAggregator.GetEvent<ProductSelectedEvent>().Subscribe(OnCurrentProductChanged);
            eventAggregator.GetEvent<ProductUpdatedEvent>().Subscribe(OnCurrentProductUpdated);
            // Until the supplies arrive there are none to offer; when they do, on the UI thread,
            // the lists are rebuilt and a supply picked, whichever update ran before.
            productRepo.GetSupply().ContinueWith(OnSuppliesReceived, TaskScheduler.FromCurrentSynchronizationContext());
            // Languages are applied on the UI thread because they set bound properties.
            productRepo.GetLanguages().ContinueWith(t => OnLanguagesReceived(t), TaskScheduler.FromCurrentSynchronizationContext());

            AvailableSupplyTypes = new SupplySensorType[]
                                       {
                                           new SupplySensorType(SupplyType.Die_cut, Texts.WizardSupplySingleSheet),
                                           new SupplySensorType(SupplyType.Roll, Texts.WizardSupplyRolls),
                                       };

            // Setting the type here already queues UpdateSui and OnChangeSupply through the
            // setter, so the constructor must run on a thread with a synchronization context.
            SelectedType = AvailableSupplyTypes.First();

            _printPreviewCommand = new DelegateCommand(ExecuteShowPreviewPage);
            _editLabelCommand = new DelegateCommand(ExecuteEditLabelPage);
        }

        #region View Properties

        /// <summary>
        /// Alle verfügbaren Sprachen.
        /// </summary>
        public IReadOnlyCollection<Language> AvailableLanguages
        {
            get { return _languages; }
            private set { SetProperty(ref _languages, value); }
        }

        /// <summary>
        /// Alle verfügbaren Etikettenarten.
        /// </summary>
        public IReadOnlyCollection<SupplyOrientation> AvailableOrientations
        {
            get { return _orientations; }
            private set { SetProperty(ref _orientations, value); }
        }

        /// <summary>
        /// Alle verfügbaren Etikettengrößen.
        /// </summary>
        public IReadOnlyCollection<SupplyDimension> AvailableSizes
        {
            get { return _sizes; }
            private set { SetProperty(ref _sizes, value); }
        }

        /// <summary>
        /// Alle verfügbaren Etikettenoptionen.
        /// </summary>
        public IReadOnlyCollection<SupplyOption> AvailableOptions
        {
            get { return _options; }
            private set { SetProperty(ref _options, value); }
        }

        /// <summary>
        /// Alle verfügbaren Typen der Etiketten.
        /// </summary>
        public IReadOnlyCollection<SupplySensorType> AvailableSupplyTypes
        {
            get { return _types; }
            private set { SetProperty(ref _types, value); }
        }

        /// <summary>
        /// Der Hintergrund der Etikette.
        /// </summary>
        public Brush SurfaceBackground
        {
            get { return _surfaceBackground; }
            private set { SetProperty(ref _surfaceBackground, value); }
        }

        /// <summary>
        /// Ist true, falls das Symboldiamanten-Dropdown angezeigt wird.
        /// </summary>
        public bool DiamondOptionSelectRequired
        {
            get { return _diamondOptionSelectRequired; }
            private set { SetProperty(ref _diamondOptionSelectRequired, value); }
        }

        /// <summary>
        /// Das im Designer dargestellte Etikett.
        /// </summary>
        public DiagramDocument Document
        {
            get { return _document; }
            private set { SetProperty(ref _document, value); }
        }

        #endregion

        #region ViewModel Properties

        /// <summary>
        /// Das aktuelle Produkt.
        /// </summary>
        public Product SelectedProduct
        {
            get { return _selectedProduct; }
            private set { SetProperty(ref _selectedProduct, value); }
        }

        #endregion

        #region Command Properties

        /// <summary>
        /// Kommando um die Etikettenbearbeitungs-Seite aufzurufen
        /// </summary>
        public ICommand EditLabelCommand
        {
            get { return _editLabelCommand; }
        }

        /// <summary>
        /// Kommando um die Vorschauseite aufzurufen
        /// </summary>
        public ICommand PrintPreviewCommand
        {
            get { return _printPreviewCommand; }
        }

        #endregion

        #region Other Properties

        /// <summary>
        /// Gibt die Auswahl der Etiketten an, die den aktuellen Filterkriterien entspricht.
        /// </summary>
        private IEnumerable<GhsSupply> FilteredSupply
        {
            get
            {
                // Rolls are matched on the template's diamond count, single sheets on the stock's
                // diamond count; either way a supply needs at least as many diamonds as the
                // product has pictograms. With no product the comparison is against null and
                // lifted int comparison yields false, so the result is empty, as it is before the
                // supplies arrive.
                return SelectedType.Type == SupplyType.Roll ? _supply?.Where(i => i.TemplateDiamondCount >= SelectedProduct?.Pictograms.Count && i.Supply.Category.SensorType == _selectedType.Type) : _supply?.Where(i => i.SupplyDiamondsCount >= SelectedProduct?.Pictograms.Count && i.Supply.Category.SensorType == _selectedType.Type);
            }
        }

        /// <summary>
        /// Der aktuell gewählte Etikettentyp.
        /// </summary>
        public SupplySensorType SelectedType
        {
            get { return _selectedType; }
            set
            {
                if (SetProperty(ref _selectedType, value))
                {
                    // The diamond option dropdown is shown for single sheets and hidden for rolls;
                    // a null type counts as not a roll.
                    DiamondOptionSelectRequired = value == null || value.Type != SupplyType.Roll;

                    UpdateSui();
                    OnChangeSupply();
                }
            }
        }

        /// <summary>
        /// Die gewählte Etikettenoption.
        /// </summary>
        public SupplyOption SelectedOption
        {
            get { return _selectedOption; }
            set
            {
                if (SetProperty(ref _selectedOption, value))
                    OnChangeSizeOrOption();
            }
        }

        /// <summary>
        /// Das gewählte Etikettenformat.
        /// </summary>
        public SupplyDimension SelectedSize
        {
            get { return _selectedSize; }
            set
            {
                if (SetProperty(ref _selectedSize, value))
                    OnChangeSizeOrOption();
            }
        }

        /// <summary>
        /// Orientations are narrowed to supplies matching both the size and the option, whichever
        /// of the two is chosen last.
        /// </summary>
        private void OnChangeSizeOrOption()
        {
            AvailableOrientations = FilteredSupply.Where(FitsSizeAndOption).Select(x => x.Orientation).Distinct().ToArray();
            OnChangeSupply();
        }

        /// <summary>
        /// A roll has no diamonds option to choose (its list is hidden), so only its size counts.
        /// </summary>
        private bool FitsSizeAndOption(GhsSupply supply) => supply.Supply.Dimensions.Equals(SelectedSize) && (!DiamondOptionSelectRequired || supply.Supply.Option.Equals(SelectedOption));

        /// <summary>
        /// Die gewählte Etikettenausrichtung.
        /// </summary>
        public SupplyOrientation SelectedOrientation
        {
            get { return _selectedOrientation; }
            set
            {
                if (SetProperty(ref _selectedOrientation, value))
                    OnChangeSupply();
            }
        }

        /// <summary>
        /// Das gewählte Etikett.
        /// </summary>
        public GhsSupply SelectedSupply
        {
            get { return _selectedSupply; }
            set
            {
                if (SetProperty(ref _selectedSupply, value))
                    OnSetSupply(value);
            }
        }

        /// <summary>
        /// Der gewählte Etikettensprache.
        /// </summary>
        public Language SelectedLanguage
        {
            get { return _selectedLanguage; }
            set
            {
                if (SetProperty(ref _selectedLanguage, value))
                {
                    // Choosing the language the product already has does not reload it, which also
                    // keeps OnCurrentProductChanged from triggering a reload when it copies the
                    // product's language.
                    if (SelectedProduct == null || value == SelectedProduct.CurrentLanguage)
                        return;

                    OnLanguageSelectionChanged(value);
                }
            }
        }

        #endregion

        #region Event Handlers

        /// <summary>
        /// Wird aufgerufen, wenn der Anwender auf den Vorschau-Knopf klickt.
        /// </summary>
        private void ExecuteShowPreviewPage()
        {
            // Clearing the document detaches the diagram from this view before another page shows
            // it. _label is kept, so returning here reuses it in OnNavigatedTo.
            Document = null;

            NavigationParameters parameters = new NavigationParameters
                                                  {
                                                      {ParameterKeys.NavigationParameterKey_LabelTemplate, _label},
                                                      {ParameterKeys.NavigationParameterKey_Return, ViewNames.WizardStep_ChooseSupplyView}
                                                  };

            _regionManager.RequestNavigate(RegionNames.MainRegion, ViewNames.PrintPreviewView, parameters);
        }

        /// <summary>
        /// Wird aufgerufen, wenn der Anwender auf den Etikettenbearbeitungs-Knopf klickt.
        /// </summary>
        private void ExecuteEditLabelPage()
        {
            if (_label == null)
                return;

            // The edit module must be loaded before navigating, or the edit view is not registered
            // in the region.
            _moduleManager.LoadModule(ModuleNames.EditModule);

            Document = null;

            NavigationParameters parameters = new NavigationParameters();
            parameters.Add(ParameterKeys.NavigationParameterKey_LabelTemplate, _label);
            // The template is handed to the editor and dropped here, so on return OnNavigatedTo
            // rebuilds a fresh template from the selected supply and product instead of showing
            // the edited one.
            _label = null;

            parameters.Add(ParameterKeys.NavigationParameterKey_Return, ViewNames.WizardStep_ChooseSupplyView);

            _regionManager.RequestNavigate(RegionNames.MainRegion, ViewNames.EditView, parameters);
        }

        #endregion

        #region WizardStepViewModel

        /// <inheritdoc />
        public override void OnNavigatedTo(NavigationContext navigationContext)
        {
            base.OnNavigatedTo(navigationContext);

            // A template still held (after the print preview) is shown as is rather than rebuilt.
            if (_label != null)
            {
                Document = _label.DiagramDocument;
                return;
            }

            if (SelectedSupply == null || SelectedProduct == null)
                return;

            OnSetSupply(SelectedSupply, SelectedProduct);
        }

        #endregion

        #region Internal Methods

        /// <summary>
        /// Richtet das Etikett, den Zielhintergrund und die Kopfzeile ein.
        /// </summary>
        /// <param name="currentLabel">Das gewählte Etikett</param>
        private void OnSetSupply(GhsSupply currentLabel)
        {
            if (SelectedProduct != null && currentLabel != null)
                OnSetSupply(currentLabel, SelectedProduct);
        }

        /// <summary>
        /// Wird aufgerufen, wenn die gewählte Sprache geändert wurde.
        /// </summary>
        /// <param name="value"></param>
        private void OnLanguageSelectionChanged(Language value)
        {
            if (SelectedProduct == null)
                return;

            // The label is rebuilt only after the language switch completes, back on the UI
            // thread. The continuation reads SelectedSupply and SelectedProduct when it runs, not
            // when the switch started.
            SelectedProduct.SetCurrentLanguage(value).ContinueWith(x => OnSetSupply(SelectedSupply, SelectedProduct), TaskScheduler.FromCurrentSynchronizationContext());
        }

        /// <summary>
        /// Richtet das Etikett, den Zielhintergrund und die Kopfzeile ein.
        /// </summary>
        /// <param name="currentLabel">Das gewählte Etikett</param>
        /// <param name="currentProduct">Das ausgewählte Produkt</param>
        private void OnSetSupply(GhsSupply currentLabel, Product currentProduct)
        {
            // Background and template are requested in parallel, and either may finish first. A
            // missing background falls back to white. Only the latest request's results are
            // applied, so an older request finishing later does not overwrite a newer label.
            var request = ++_labelRequest;
            _labelManagementService.GetLabelBackground(currentLabel.Supply, currentLabel.Orientation.Orientation).ContinueWith(t =>
             {
                 Brush labelBackground = t.Result ?? Brushes.White;
                 if (request == _labelRequest)
                     SurfaceBackground = labelBackground;
                 return labelBackground;
             }, TaskScheduler.FromCurrentSynchronizationContext());

            _labelService.CreateLabelTemplate(currentLabel, currentProduct).ContinueWith(t =>
            {
                // A null template leaves the previous label and document in place.
                if (t.Result == null || request != _labelRequest)
                    return;

                _label = t.Result;
                Document = _label.DiagramDocument;
            }, TaskScheduler.FromCurrentSynchronizationContext());
        }

        /// <summary>
        /// Wird aufgerufen, wenn das ausgewählte Produkt geändert wurde.
        /// </summary>
        /// <param name="e">Das aktuelle Produkt</param>
        private void OnCurrentProductChanged(Product e)
        {
            // Clearing the label first makes the check below build a new template for the new
            // product.
            _label = null;
            SelectedProduct = e;
            // This copies the product's language into the selection; the setter then returns early
            // because it equals CurrentLanguage.
            SelectedLanguage = e.CurrentLanguage;

            // Options and sizes are rebuilt right away, not deferred, so the contains check below
            // sees the new product's filter.
            UpdateSupply();

            // The current supply is kept only if it still fits the new product and no pick is
            // pending; otherwise the first matching supply is chosen instead.
            if (SelectedSupply != null && _label == null && !_updatingSupplyButtons && FilteredSupply.Contains(SelectedSupply))
                OnSetSupply(SelectedSupply, e);
            else
                OnChangeSupply();
        }

        /// <summary>
        /// Wird aufgerufen, wenn sich das ausgewählte Produkt geändert hat.
        /// </summary>
        /// <param name="e">Das ausgewählte Produkt</param>
        private void OnCurrentProductUpdated(Product e)
        {
            // The saved product is the one the confirm step shows next, also when it is a copy
            // with a new ID.
            OnCurrentProductChanged(e);
        }

        /// <summary>
        /// Aktualisiert alle verfügbaren Etikettengrößen und Optionen.
        /// </summary>
        private void UpdateSupply()
        {
            AvailableOptions = FilteredSupply.Select(x => x.Supply.Option).Distinct().ToArray();
            AvailableSizes = FilteredSupply.Select(x => x.Supply.Dimensions).Distinct().ToArray();
        }

        /// <summary>
        /// Wählt das erste zu den Filterkriterien passende Etikett aus.
        /// </summary>
        private void OnChangeSupply()
        {
            // While a pick is already queued, further changes add nothing; the queued handler
            // reads the selection as it is when it runs.
            if (_updatingSupplyButtons)
                return;

            // The selection is picked in a later dispatcher turn so that all setters fired in the
            // current turn (size, option, orientation) collapse into one pick. The flag is set
            // after queuing, which is fine because the queued work cannot run before this method
            // returns on the same thread.
            Task.Factory.StartNew(UpdateSupplyHandler, CancellationToken.None, TaskCreationOptions.None, TaskScheduler.FromCurrentSynchronizationContext());
            _updatingSupplyButtons = true;
        }

        /// <summary>
        /// Aktualisiert alle verfügbaren Etikettengrößen und Optionen.
        /// </summary>
        private void UpdateSui()
        {
            if (_updatingSupplyTypeSelection)
                return;

            // Same deferral as OnChangeSupply: the option and size lists are rebuilt once per
            // dispatcher turn, however often the type changes within it.
            Task.Factory.StartNew(UpdateSuiHanlder, CancellationToken.None, TaskCreationOptions.None, TaskScheduler.FromCurrentSynchronizationContext());
            _updatingSupplyTypeSelection = true;
        }

        /// <summary>
        /// Setzt das Etikett auf das erste verfügbare Etikett eines Filters, wenn alle verfügbaren Etiketten geladen wurden.
        /// </summary>
        private void OnSetDefaultSupply()
        {
            // Only a supply matching size, option (but for rolls) and orientation all at once is
            // chosen. If any is unset or the combination does not exist, SelectedSupply becomes
            // null and the preview keeps its last label.
            IEnumerable<GhsSupply> filter = FilteredSupply.Where(i => FitsSizeAndOption(i) && (i.Orientation == SelectedOrientation));
            SelectedSupply = filter.FirstOrDefault();
        }

        /// <summary>
        /// Speichert alle verfügbaren Etiketten.
        /// </summary>
        /// <param name="allBrarelioLabels"></param>
        private void OnSuppliesReceived(Task<IReadOnlyCollection<GhsSupply>> allBrarelioLabels)
        {
            _supply = allBrarelioLabels.Result;
            UpdateSui();
            OnChangeSupply();
        }

        /// <summary>
        /// Setzt die Sprache.
        /// </summary>
        /// <param name="task"></param>
        private void OnLanguagesReceived(Task<IReadOnlyCollection<Language>> task)
        {
            AvailableLanguages = task.Result;
            // The default language is selected after the list is set; with no product selected
            // yet, no label is rebuilt.
            SelectedLanguage = Language.Default;
        }

        #endregion

        #region Updateroutinen

        /// <summary>
        /// Wählt das erste zu den Filterkriterien passende Etikett aus.
        /// </summary>
        private void UpdateSupplyHandler()
        {
            OnSetDefaultSupply();
            // The flag is cleared only after the pick, so the SelectedSupply change made inside
            // OnSetDefaultSupply cannot queue a second pick.
            _updatingSupplyButtons = false;
        }

        /// <summary>
        /// Aktualisiert alle verfügbaren Etikettengrößen und Optionen.
        /// </summary>
        private void UpdateSuiHanlder()
        {
            UpdateSupply();
            _updatingSupplyTypeSelection = false;
        }

        #endregion
    }

    /// <summary>
    /// Datenklasse für die Filtering-Nutzeroberfläche für die Etikettenart
    /// </summary>
    public class SupplySensorType
    {
        /// <summary>
        /// Der Typ der Etikettenart.
        /// </summary>
        private readonly SupplyType _supplyType;

        /// <summary>
        /// Der bezeichnete Name der Etikettenart
        /// </summary>
        private readonly string _name;

        /// <summary>
        /// Standardkonstruktor. Initialisiert eine neue Instanz der Datenklasse
        /// </summary>
        /// <param name="type">Der Typ der Etikettenart</param>
        /// <param name="name">Der bezeichnete Name der Etikettenart</param>
        public SupplySensorType(SupplyType type, string name)
        {
            _supplyType = type;
            _name = name;
        }

        /// <summary>
        /// Der Typ der Etikettenart.
        /// </summary>
        public SupplyType Type => _supplyType;

        /// <summary>
        /// Der bezeichnete Name der Etikettenart
        /// </summary>
        public string Name => _name;
    }
}
