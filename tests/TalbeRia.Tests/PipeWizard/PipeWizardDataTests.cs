/*
 * Checks the PipeWizard's shipped data for consistency: the ammonia components and arrow, the pipe
 * label sizes, the pipe arrow options and material colours read as DTOs, and the fit of each size
 * and colour against the supplies and ribbons in the shipped SQLite catalogue. Read<T>
 * deserializes an embedded JSON array from the PipeWizard assembly. OpenLibrary opens the
 * catalogue database found under the test's base directory.
 */
using System;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using IQToolkit.Data;
using IQToolkit.Data.Common;
using IQToolkit.Data.Mapping;
using IQToolkit.Data.SQLite;
using Newtonsoft.Json;
using TalbeRia.Core.Media;
using TalbeRia.Infrastructure.DataAccess;
using TalbeRia.PipeWizard.DataAccess;
using TalbeRia.PipeWizard.DataAccess.Entities;
using TalbeRia.PipeWizard.Models.Ammonia;
using TalbeRia.PipeWizard.Models.Pipe;
using TalbeRia.PipeWizard.Properties;
using Xunit;

namespace TalbeRia.Tests.PipeWizard
{
    // The wizards' view models, views and modules load WPF visuals and the printer service's
    // interface names WPF types, none of which Mono can load: the repositories are made here as
    // the modules register them, without the printer service, which the parts read here do not
    // use. The pipe arrows and materials (WPF geometry, WPF colours) are read through their DTOs.
    public class PipeWizardDataTests
    {
        private static T[] Read<T>(string resourceName)
        {
            // The resource name must match the embedded name exactly; for an unknown name the
            // stream is null and the StreamReader constructor throws.
            using (var stream = typeof(PipeRepository).Assembly.GetManifestResourceStream(resourceName))
            using (var reader = new JsonTextReader(new StreamReader(stream)))
                return JsonSerializer.Create().Deserialize<T[]>(reader);
        }

        /// <summary>The shipped catalogue, opened the way InfrastructureModule opens it.</summary>
        private static TalbeRiaDb OpenLibrary()
        {
            string libPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "TalbeRiaLibrary", "Application");
            string connectString = "Data Source=" + libPath + @"\" + "TalbeRiaLibrary.v2.db" + ";";
            // The table mapping comes from the attributes on TalbeRiaDb, and queries run through
            // the IQToolkit SQLite provider with the default policy.
            return new TalbeRiaDb(DbEntityProvider.From(typeof(SQLiteQueryProvider), connectString, new AttributeMapping(typeof(TalbeRiaDb)), QueryPolicy.Default));
        }

        [Fact]
        public async Task EveryAmmoniaComponentIsNamedByItsResourceAndCarriesItsStateAndPressure()
        {
            var repository = new AmmoniaPipeRepository(null);
            var components = await repository.GetAmmoniaComponents();

            Assert.Equal(17, components.Count);
            Assert.All(components, c => Assert.False(string.IsNullOrEmpty(c.Name)));
            var hsd = components.Single(c => c.Abbreviation == "HSD");
            Assert.Equal(Resources.AmmoniaComponents_HSD, hsd.Name);
            Assert.Equal(PhysicalState.Vapour, hsd.PhysicalState);
            Assert.Equal(PressureLevel.High, hsd.Pressure);
            Assert.Equal(PhysicalState.Both, components.Single(c => c.Abbreviation == "LTRS").PhysicalState);
            // A second call returns the same collection instance, so the repository keeps its
            // first result.
            Assert.Same(components, await repository.GetAmmoniaComponents());
        }

        [Fact]
        public async Task TheAmmoniaArrowTurnsLeftOrRightOverOneParsedTriangle()
        {
            var options = await new AmmoniaPipeRepository(null).GetArrowOptions();

            var left = options.Single(o => o.ArrowDirection == ArrowDirection.Left);
            var right = options.Single(o => o.ArrowDirection == ArrowDirection.Right);
            Assert.Equal(180, left.RotationAngle);
            Assert.Equal(0, right.RotationAngle);
            // Both directions share one geometry instance; left is the same triangle turned by 180
            // degrees.
            Assert.Same(left.ArrowGeometry, right.ArrowGeometry);
            var triangle = Assert.IsType<PathGeometry>(right.ArrowGeometry).Figures.Single();
            Assert.True(triangle.IsClosed);
            Assert.Equal(new PointF(0, 0), triangle.StartPoint);
            // The closed figure runs from (0,0) to (100,50) and on to (0,100), a triangle whose
            // tip points right at rotation 0.
            Assert.Equal(new[] { new PointF(100, 50), new PointF(0, 100) }, triangle.Segments.Cast<TalbeRia.Core.Media.LineSegment>().Select(s => s.Point));
        }

        [Fact]
        public async Task ThePipeSizesRiseToAnOpenLastRangeAndTheirArrowsFitTheirSupply()
        {
            var sizes = (await new PipeRepository(null).GetLabelSpecifications()).ToArray();

            Assert.Equal(5, sizes.Length);
            // Sorted by minimum size, the first four carry a range and the last, from 10 up with
            // no maximum, covers every larger pipe.
            Assert.Equal(sizes.OrderBy(s => s.PipeSizeMin), sizes);
            Assert.All(sizes.Take(4), s => Assert.True(s.PipeSizeRange));
            Assert.Equal(10m, sizes[4].PipeSizeMin);
            Assert.Null(sizes[4].PipeSizeMax);
            // The arrow height is cast to decimal for the comparison, so each arrow fits the
            // narrowest supply its size allows.
            Assert.All(sizes, s => Assert.True((decimal)s.ArrowHeight <= s.MinSupplyWidth));
        }

        [Fact]
        public void EveryPipeArrowOptionHasItsNameAParsedArrowAndAPosition()
        {
            var arrows = Read<ArrowDTO>("TalbeRia.PipeWizard.DataAccess.Data.Arrows.json").ToDictionary(a => a.Id);
            var options = Read<ArrowOptionDTO>("TalbeRia.PipeWizard.DataAccess.Data.ArrowOptions.json");

            Assert.Equal(9, options.Length);
            // Each arrow's geometry string must parse with the invariant culture into a path of
            // exactly one figure.
            Assert.All(arrows.Values, a => Assert.Single(Assert.IsType<PathGeometry>(Geometry.CreateGeometryFromString(a.Geometry, CultureInfo.InvariantCulture)).Figures));
            foreach (var option in options)
            {
                Assert.NotNull(Resources.ResourceManager.GetString("ArrowOptions_" + option.Key));
                var position = (ArrowPosition)Enum.Parse(typeof(ArrowPosition), option.Position);
                // An option has an arrow exactly when its position is not None, and any arrow it
                // names must exist in Arrows.json.
                Assert.Equal(option.ArrowID == null, position == ArrowPosition.None);
                Assert.True(option.ArrowID == null || arrows.ContainsKey(option.ArrowID.Value));
            }
            // Position is a flags value: the "2R" option parses to Left and Right together.
            Assert.Equal(ArrowPosition.Left | ArrowPosition.Right, (ArrowPosition)Enum.Parse(typeof(ArrowPosition), options.First(o => o.Key == "2R").Position));
            // The user tells the options apart by name alone.
            Assert.Equal(options.Length, options.Select(o => Resources.ResourceManager.GetString("ArrowOptions_" + o.Key)).Distinct().Count());
        }

        [Fact]
        public async Task EveryPipeMaterialAndSizeAndEveryAmmoniaSizeFindsItsSupplyAndRibbonInTheCatalogue()
        {
            var db = OpenLibrary();
            var pipeCategory = db.SupplyCategories.ToArray().Single(c => c.Name == "Pipe");
            // The pipe category is found by name in memory, then the supplies are filtered by its
            // id.
            var pipeSupplies = db.Supply.Where(s => s.CategoryID == pipeCategory.Id).ToArray();
            var ribbons = db.Ribbon.ToArray();
            var materials = Read<MaterialColorDTO>("TalbeRia.PipeWizard.DataAccess.Data.MaterialColors.json");
            var sizes = await new PipeRepository(null).GetLabelSpecifications();

            Assert.Equal(10, materials.Length);
            foreach (var material in materials)
            {
                Assert.NotNull(Resources.ResourceManager.GetString("MaterialColor_" + material.Key));
                foreach (var size in sizes)
                {
                    // As PipeWizardViewModel.UpdateSupply picks them.
                    Assert.Contains(pipeSupplies, s => (decimal)(s.RollWidth ?? s.LabelWidth) >= size.MinSupplyWidth && s.BackgroundColorID == material.BackColorID);
                    // The ribbon must be at least as wide as the size's minimum and carry the
                    // material's fore colour.
                    Assert.Contains(ribbons, r => (decimal)r.Width >= size.MinSupplyWidth && r.ColorID == material.ForeColorID);
                }
            }

            Assert.Contains(ribbons, r => r.SKU == "12001");
            foreach (var size in Read<AmmoniaLabelSpecificationDTO>("TalbeRia.PipeWizard.Resources.AmmoniaLabelSpecifications.json"))
            {
                // Single requires exactly one catalogue supply for each SKU.
                var supply = db.Supply.Where(s => s.SKU == size.SupplySku).ToArray().Single();
                // The abbreviation, the state and pressure boxes and the arrow lie side by side.
                Assert.True(size.AbbreviationLength <= new[] { size.LiquidBoxOffset, size.VapourBoxOffset, size.HighBoxOffset, size.LowBoxOffset }.Min());
                // The furthest box offset plus one box length and the arrow length must fit within
                // the supply's label length.
                Assert.True(new[] { size.LiquidBoxOffset, size.VapourBoxOffset, size.HighBoxOffset, size.LowBoxOffset }.Max() + size.BoxLength + size.ArrowLength <= supply.LabelLength);
                Assert.True(size.ArrowHeight <= supply.LabelWidth);
            }
        }
    }
}
