/*
 * Opens the shipped catalogue TalbeRiaLibrary.v2.db through IQToolkit and checks its data: every
 * supply category's supplies refer to a sensor type, orientation, colour and option that exist;
 * the ribbons, printers and symbols a new label needs are there; and the generic label assistant
 * finds its starting supply and its two categories. The last test creates a fresh custom-supplies
 * database from the schema resource, writes two custom supplies with graphics, choosing keys as
 * new ones are chosen, and reads them back.
 */
using System;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using IQToolkit;
using IQToolkit.Data;
using IQToolkit.Data.Common;
using IQToolkit.Data.Mapping;
using IQToolkit.Data.SQLite;
using TalbeRia.Infrastructure.DataAccess;
using TalbeRia.Infrastructure.DataAccess.DTO;
using Xunit;

namespace TalbeRia.Tests.Infrastructure
{
    public class DataAccessTests
    {
        /// <summary>The shipped catalogue, opened the way InfrastructureModule opens it.</summary>
        private static TalbeRiaDb OpenLibrary()
        {
            string libPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "TalbeRiaLibrary", "Application");
            string connectString = "Data Source=" + libPath + @"\" + "TalbeRiaLibrary.v2.db" + ";";
            var provider = DbEntityProvider.From(typeof(SQLiteQueryProvider), connectString, new AttributeMapping(typeof(TalbeRiaDb)), QueryPolicy.Default);
            // The policy loads each symbol's category and each supply option's option type
            // together with them; later asserts read s.Category and OptionType.Name without
            // further queries.
            var policy = new EntityPolicy();
            policy.IncludeWith<SymbolDTO>(p => p.Category);
            policy.IncludeWith<SupplyOptionDTO>(p => p.OptionType);
            provider.Policy = policy;
            return new TalbeRiaDb(provider);
        }

        [Fact]
        public void EveryShippedCategoryHasSuppliesWhoseSensorTypeOrientationAndColoursResolve()
        {
            var db = OpenLibrary();
            // Each table is read into memory and keyed by Id; ToDictionary throws on a duplicate
            // id.
            var sensorTypes = db.SupplySensorTypes.ToArray().ToDictionary(s => s.Id, s => s.Type);
            var orientations = db.SupplyOrientations.ToArray().ToDictionary(o => o.Id, o => o.Orientation);
            var colors = db.Colors.ToArray().ToDictionary(c => c.Id);
            var options = db.SupplyOptions.ToArray().ToDictionary(o => o.Id);

            // Exactly three sensor types must exist: C, G and M.
            Assert.Equal(new[] { "C", "G", "M" }, sensorTypes.Values.OrderBy(t => t));
            Assert.Equal("Portrait", orientations[1]);
            Assert.Equal("Landscape", orientations[2]);
            foreach (var category in db.SupplyCategories.ToArray())
            {
                var supplies = db.Supply.Where(c => c.CategoryID == category.Id).ToArray();
                Assert.NotEmpty(supplies);
                // IconID.Value throws when a category has no icon, so every category must have one
                // with stored graphic bytes.
                Assert.NotNull(db.SupplyGraphics.GetById(category.IconID.Value).Graphic);
                foreach (var supply in supplies)
                {
                    Assert.Equal(category.Id, supply.CategoryID);
                    // The category's sensor type takes precedence over the supply's; when both are
                    // null, -1 is used, which is no key, and the assert fails.
                    Assert.Contains(category.SensorTypeID ?? supply.SensorTypeId ?? -1, sensorTypes.Keys);
                    Assert.Contains(category.DefaultOrientationID ?? supply.DefaultOrientationID ?? -1, orientations.Keys);
                    Assert.Contains(supply.BackgroundColorID, colors.Keys);
                    // Roll width falls back to label width; if both are null the comparison is
                    // false and the assert fails.
                    Assert.True((supply.RollWidth ?? supply.LabelWidth) > 0);
                    // Only supplies that have an option are checked for an option type name.
                    if (supply.OptionID != null)
                        Assert.NotNull(options[supply.OptionID.Value].OptionType.Name);
                }
            }

            // An unknown id returns null rather than throwing, and no supply belongs to category
            // -1.
            Assert.Null(db.SupplyGraphics.GetById(-1));
            Assert.Empty(db.Supply.Where(c => c.CategoryID == -1));
        }

        [Fact]
        public void ShippedRibbonsPrintersAndSymbolsAreThereForANewLabel()
        {
            var db = OpenLibrary();
            var colors = db.Colors.ToArray().ToDictionary(c => c.Id, c => c.Name);

            var ribbons = db.Ribbon.ToArray();
            Assert.Contains(ribbons, r => colors[r.ColorID] == "Black");
            Assert.Contains(ribbons, r => r.SKU == "12001");
            // Single requires exactly one category named "Pipe".
            var pipe = db.SupplyCategories.Where(c => c.Name == "Pipe").ToArray().Single();
            Assert.True(db.Supply.Where(s => s.CategoryID == pipe.Id && s.LabelWidth >= 2).Any());

            var printers = db.Printers.ToArray();
            var series = db.PrinterSeries.ToArray().Select(s => s.Id);
            Assert.All(printers, p => Assert.Contains(p.SeriesID, series));
            // No two printers may share a driver name, compared without regard to case.
            Assert.Equal(printers.Length, printers.Select(p => p.Driver.ToUpperInvariant()).Distinct().Count());

            var symbols = db.Symbols.ToArray();
            // The included Category must match each symbol's CategoryID.
            Assert.All(symbols, s => Assert.Equal(s.CategoryID, s.Category.Id));
            Assert.Equal("GHS", symbols.Single(s => s.Name == "GHS02").Category.Name);
        }

        [Fact]
        public void TheGenericLabelAssistantFindsItsSupplyAndItsGapAndContinuousCategoriesWithOptions()
        {
            var db = OpenLibrary();
            var sensorTypes = db.SupplySensorTypes.ToArray().ToDictionary(s => s.Id, s => s.Type);
            var options = db.SupplyOptions.ToArray().ToDictionary(o => o.Id, o => o.Name);
            var categories = db.SupplyCategories.ToArray().OrderBy(c => c.Name).ToArray();
            // Categories without a sensor type map to null and so match neither "G" nor "C".
            Func<SupplyCategoryDTO, string> sensorType = c => c.SensorTypeID != null ? sensorTypes[c.SensorTypeID.Value] : null;

            // As GenericLabelAssistantViewModel looks them up (supplies are found by BaseSKU).
            var start = db.Supply.Where(s => s.BaseSKU == "CD031").ToArray().Single();
            var universal = categories.Single(c => sensorType(c) == "G" && c.Name == "Universal");
            var cbl = categories.First(c => sensorType(c) == "C" && c.Name.StartsWith("CBL"));

            // The starting supply must belong to one of the two categories the assistant looks up.
            Assert.Contains(start.CategoryID, new[] { universal.Id, cbl.Id });
            foreach (var category in new[] { universal, cbl })
            {
                var supplies = db.Supply.Where(s => s.CategoryID == category.Id).ToArray();
                // The assistant reads the selected option's name of whichever supply it shows.
                Assert.All(supplies, s => Assert.NotNull(s.OptionID));
                // Here the options dictionary maps an id to the option's name.
                Assert.Contains(supplies, s => options[s.OptionID.Value] == "Label Number");
            }
        }

        [Fact]
        public void ACustomSupplyIsStoredWithItsGraphicAndFoundAgain()
        {
            // A new temporary file for each run keeps earlier runs' rows out of the assertions.
            var path = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".db");
            SQLiteConnection.CreateFile(path);
            using (var conn = new SQLiteConnection($"Data Source={path}").OpenAndReturn())
            using (var command = new SQLiteCommand(TalbeRia.Infrastructure.Properties.Resources.SQLite_Schema, conn))
                command.ExecuteNonQuery();
            var customDb = new CustomSuppliesDB(DbEntityProvider.From(typeof(SQLiteQueryProvider), path, new AttributeMapping(typeof(CustomSuppliesDB)), QueryPolicy.Default));

            // As PrinterManagementService.StoreSupply writes one.
            for (int i = 0; i < 2; i++)
            {
                // The key is 10000 on an empty table and the current maximum plus one otherwise,
                // so the first pass gets 10000 and the second 10001, as the last assert checks.
                var newKey = customDb.SupplyGraphics.Any() ? customDb.SupplyGraphics.Max(c => c.Id) + 1 : 10000;
                // Insert returns the number of rows written, one here.
                Assert.Equal(1, customDb.SupplyGraphics.Insert(new SupplyGraphicDTO(newKey, new byte[] { 1, (byte)i })));
                // Only the first supply gets a label length (1.5); the second keeps null, which
                // the reads below check.
                Assert.Equal(1, customDb.Supply.Insert(new SupplyDTO("MY-" + i, "MY-" + i, null, null, null, -1, null, 1, null, 2, 1, newKey, null,
                    false, false, false, 2.5f, i == 0 ? 1.5f : (float?)null, null)));
            }

            var stored = customDb.Supply.ToArray();
            // Rows come back in the order they were inserted.
            Assert.Equal(new[] { "MY-0", "MY-1" }, stored.Select(s => s.SKU));
            Assert.Equal(1.5f, stored[0].LabelLength);
            Assert.Null(stored[1].LabelLength);
            Assert.Equal(2, stored[1].SensorTypeId);
            // The second graphic was stored as {1, i} with i = 1.
            Assert.Equal(new byte[] { 1, 1 }, customDb.SupplyGraphics.GetById(stored[1].BackgroundGraphicID.Value).Graphic);
            Assert.Equal(10001, stored[1].BackgroundGraphicID);
        }
    }
}
