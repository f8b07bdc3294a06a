using System.Collections.Generic;
using System.Linq;
using Prism.Interactivity.InteractionRequest;
using Prism.Regions;
using TalbeRia.App.ApplicationModule.ViewModels;
using TalbeRia.Core.Diagrams.Items.BarcodeValidation;
using TalbeRia.Infrastructure.Model;
using TalbeRia.Infrastructure.ViewModels;
using Unity;
using Xunit;

namespace TalbeRia.Tests.App
{
    /// <summary>
    /// The printer pickers and the pre-print barcode warning, below their views: the view models
    /// as ViewModelLocator makes them, and what their XAML hosts do with them.
    /// </summary>
    public class PrintersAndWarningsTests
    {
        [Fact]
        public void EachPrinterPickerHasAPrinterSettingsRegionOfItsOwnShowingWhatIsRegisteredForIt()
        {
            var container = AppTests.CreateContainer();
            container.RegisterInstance<IPrinterSettingsContext>(new PrinterSettingsContext());
            var shell = container.Resolve<IRegionManager>();
            // InfrastructureModule registers PrinterSettingsView, a WPF view, for the region; a
            // plain object stands for it here.
            shell.RegisterViewWithRegion("PrinterSettingsRegion", typeof(object));

            // The print preview's and the editor's pickers and the settings' Printers tab; each
            // host binds its region manager to its view model's and makes the region in it.
            var pickers = new[]
            {
                container.Resolve<ChangePrinterSettingsViewModel>().RegionManager,
                container.Resolve<ChangePrinterSettingsViewModel>().RegionManager,
                container.Resolve<ConfigurationTab_PrintersViewModel>().RegionManager
            };
            foreach (var manager in pickers)
            {
                var region = new Region { Name = "PrinterSettingsRegion" };
                manager.Regions.Add(region);
                Assert.Single(region.Views);
            }

            Assert.False(shell.Regions.ContainsRegionWithName("PrinterSettingsRegion"));
        }

        [Fact]
        public void ThePrePrintBarcodeWarningListsTheSymbologiesThatFail()
        {
            var warning = new BarcodeWarningViewModel();
            var changes = new List<string>();
            warning.PropertyChanged += (sender, e) => changes.Add(e.PropertyName);
            var failing = BarcodeValidator.BuildInValidators.Values.First();
            var passing = BarcodeValidator.BuildInValidators.Values.Last();

            // As the popup hands the view's model the print preview's or the editor's request.
            ((IInteractionRequestAware)warning).Notification = new BarcodeWarningConfirmation
            {
                BarcodeValidationResults = new[] { new ValidationResult(failing, false, new[] { 1, 3 }), new ValidationResult(passing, true, new int[0]) }
            };

            Assert.Contains(nameof(BarcodeWarningViewModel.FailingBarcodes), changes);
            Assert.Equal(failing.Symbology, Assert.Single(warning.FailingBarcodes).Key);
        }
    }
}
