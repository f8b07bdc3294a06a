/*
 * Lets a user pick a supply, ribbon and orientation through a shared SupplyBrowser, then opens the
 * editor with a new label built from that choice. The constructor wires the commands and reads the
 * display unit from settings, which the settings-updated event keeps current. It also starts
 * filling the browser from the printer's supply info. Creating a label loads the edit module, asks
 * the label service for a new template, and navigates the main region to the edit view with the
 * template and its source as navigation parameters. A second command navigates to the custom
 * supply view instead.
 */
using System;
using System.Printing;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using TalbeRia.Controls.Diagrams;
using TalbeRia.Infrastructure;
using TalbeRia.Infrastructure.Events;
using TalbeRia.Infrastructure.Model;
using TalbeRia.Infrastructure.ViewModels;
using TalbeRia.Shared;
using Prism.Commands;
using Prism.Events;
using Prism.Modularity;
using Prism.Regions;

namespace TalbeRia.App.ApplicationModule.ViewModels
{
    public class CreateLabelViewModel : HeaderedViewModel
    {
        private readonly IModuleManager _moduleManager;
        private readonly IAppSettingsService _settingsService;
        private readonly IPrinterManagementService _printerManagementService;
        private readonly IxtaVexManagementService _labelService;
        private readonly IEventAggregator _eventAggregator;
        private readonly IAppTracker _appTracker;
        private readonly SupplyBrowser _supplyBrowser;
        private ICommand _createLabelCommand;
        private ICommand _createCustomLabelCommand;
        private decimal _labelLength;
        private Unit _displayUnit;
        private bool _autoLabelLength;

        public CreateLabelViewModel(IRegionManager regionManager,
            IModuleManager moduleManager,
            IAppSettingsService settingsService,
            IEventAggregator eventAggregator,
            IPrinterManagementService printerManagementService,
            IxtaVexManagementService labelService,
            SupplyBrowser supplyBrowser,
            IAppTracker appTracker)
            : base(regionManager)
        {
            _moduleManager = moduleManager;
            _settingsService = settingsService;
            _printerManagementService = printerManagementService;
            _labelService = labelService;
            _eventAggregator = eventAggregator;
            _supplyBrowser = supplyBrowser;
            _appTracker = appTracker;
            _createLabelCommand = new DelegateCommand(DoCreateLabel);
            _createCustomLabelCommand = new DelegateCommand(DoCreateCustomLabel);
            // The initial unit comes from stored settings; the subscription below replaces it
            // whenever settings change, and the private setter raises a property change.
            _displayUnit = settingsService.GetSettings().DisplayUnit;

            _eventAggregator.GetEvent<ApplicationSettingsUpdatedEvent>().Subscribe(
                c =>
                {
                    DisplayUnit = c.DisplayUnit;
                });
            _helpCommand = new DelegateCommand(DoHelp);

            // The supply lookup runs asynchronously and is not awaited, so the constructor
            // finishes, and sets the length default, before the browser holds a supply.
            InitializeCurrentSupply();
            // Default fixed length, used only when auto length is off and the selected supply is
            // continuous.
            _labelLength = 10;
        }

        public ICommand CreateLabelCommand
        {
            get { return _createLabelCommand; }
        }

        public ICommand CreateCustomLabelCommand
        {
            get { return _createCustomLabelCommand; }
        }

        public SupplyBrowser SupplyBrowser
        {
            get { return _supplyBrowser; }
        }

        public Unit DisplayUnit
        {
            get { return _displayUnit; }
            private set { SetProperty(ref _displayUnit, value); }
        }

        public decimal LabelLength
        {
            get { return _labelLength; }
            set { SetProperty(ref _labelLength, value); }
        }

        public bool AutoLabelLength
        {
            get { return _autoLabelLength; }
            set { SetProperty(ref _autoLabelLength, value); }
        }

        public override void OnNavigatedTo(NavigationContext navigationContext)
        {
            base.OnNavigatedTo(navigationContext);
            _appTracker.TrackScreenView("Create Label");
        }

        private void DoCreateLabel()
        {
            _moduleManager.LoadModule(ModuleNames.EditModule);
            // A fixed length is passed only for continuous supplies with auto length off. For
            // example, auto off with a continuous supply and LabelLength 10 gives 10, while auto
            // on or a non-continuous supply gives null, leaving the length to the label service.
            var length = !AutoLabelLength && _supplyBrowser.SelectedSupply.SensorType == SupplyType.Continuous
                ? LabelLength
                : (decimal?) null;
            var label = _labelService.CreateNew(_supplyBrowser.SelectedSupply, _supplyBrowser.SelectedRibbon, length, _supplyBrowser.SelectedOrientation);
            var parameters = new NavigationParameters();
            parameters.Add(NavPayload.LabelTemplate, label);
            // The flag is added only when true, so the edit view finds it absent rather than false
            // when auto length is off.
            if (AutoLabelLength)
            {
                parameters.Add("AutoLabelLength", AutoLabelLength);
            }
            // Tells the edit view which screen the template came from.
            parameters.Add(NavPayload.LabelTemplateSource, "CreateLabelView");
            RegionManager.RequestNavigate(RegionNames.MainRegion, ViewNames.EditView, parameters);
        }

        private void DoCreateCustomLabel()
        {
            RegionManager.RequestNavigate(RegionNames.MainRegion, ViewNames.CreateCustomSupplyView , new NavigationParameters());
        }

        private void DoHelp()
        {
            ShowHelp("Ribbon Stock");
        }

        private async Task InitializeCurrentSupply()
        {
            var supply = await _printerManagementService.FindSupplyInfo("");
            await _supplyBrowser.InitializeFromSupply(supply);
            // Applied after the browser is initialized from the supply, so landscape is the
            // orientation in effect once initialization completes.
            _supplyBrowser.SelectedOrientation = PageOrientation.Landscape;
        }
    }
}
