using System;
using System.IO;
using System.Linq;
using System.Windows.Input;
using IQToolkit;
using TalbeRia.Infrastructure;
using TalbeRia.Infrastructure.Commands;
using TalbeRia.Infrastructure.DataAccess;
using TalbeRia.Infrastructure.DataAccess.DTO;
using TalbeRia.Infrastructure.Model;
using Xunit;

namespace TalbeRia.Tests.Infrastructure
{
    public class ServicesTests
    {
        private class TestCommand : ICommand
        {
            public event EventHandler CanExecuteChanged { add { } remove { } }
            public bool CanExecute(object parameter) => true;
            public void Execute(object parameter) { }
        }

        [Fact]
        public void PrinterStatusesAndBarcodeNamesAreFoundInTheResources()
        {
            Assert.Equal("Out of Labels", LocalizationHelper.GetHumanReadableStatus(FentaVelPrinterStatus.OutOfPaper));
            Assert.Equal("Not Found", LocalizationHelper.GetHumanReadableStatus(FentaVelPrinterStatus.NotFound));
            // The names the editor lists its barcode types under.
            foreach (var symbology in new[] { "Code128", "UpcEanExtensions", "InterleavedTwoOfFive", "Code39", "Code39Extended", "Code39Mod43",
                "Code39ExtendedMod43", "Code93", "DataMatrix", "MicroPdf417", "Pdf417", "QRCode" })
                Assert.False(string.IsNullOrEmpty(LocalizationHelper.GetHumanReadableBarcodeSymbology(symbology)), symbology);
            Assert.Null(LocalizationHelper.GetHumanReadableBarcodeSymbology("NoSuchBarcode"));
        }

        [Fact]
        public void ACommandSinkHandlesOnlyTheCommandsRegisteredWithIt()
        {
            var save = new TestCommand();
            var print = new TestCommand();
            object saved = null;
            var sink = new CommandSink();
            sink.RegisterCommand(save, p => p != null, p => saved = p);
            sink.RegisterCommand(print, p => { });

            Assert.False(sink.CanExecuteCommand(save, null, out var handled));
            Assert.True(handled);
            Assert.True(sink.CanExecuteCommand(print, null, out handled));
            sink.ExecuteCommand(save, "label", out handled);
            Assert.True(handled);
            Assert.Equal("label", saved);

            Assert.False(sink.CanExecuteCommand(new TestCommand(), null, out handled));
            Assert.False(handled);
            sink.ExecuteCommand(new TestCommand(), null, out handled);
            Assert.False(handled);
        }

        [Fact]
        public void TheCustomSuppliesDatabaseIsCreatedWithItsSchemaOnceAndThenOpenedAsItIs()
        {
            var folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"))).FullName;
            try
            {
                var path = Path.Combine(folder, "CustomSupplies.db");
                var created = new CustomSuppliesSQLiteManager(new TestLogger(), path).GetContext();
                Assert.True(File.Exists(path));
                Assert.Equal(1, created.SupplyGraphics.Insert(new SupplyGraphicDTO(CustomSuppliesDB.IndexStart, new byte[] { 1 })));

                var opened = new CustomSuppliesSQLiteManager(new TestLogger(), path).GetContext();
                Assert.Equal(CustomSuppliesDB.IndexStart, opened.SupplyGraphics.ToArray().Single().Id);
            }
            finally
            {
                Directory.Delete(folder, true);
            }
        }
    }
}
