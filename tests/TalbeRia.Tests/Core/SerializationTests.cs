/*
 * Saves diagram graphs to XML and loads them back, checking that items, their properties and their
 * links to label fields survive. Save runs the graph's SerializationService into an
 * XmlSerializationContext and returns the root element as text. Load parses that text, adjusts
 * each StudioLayer element, and deserializes into a new GraphController built from TestFactories.
 * The tests build graphs with NewGraph and Place, then save and load them. They compare the loaded
 * layer's LogicalItems with the originals by position.
 */
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Splat;
using TalbeRia.Core;
using TalbeRia.Core.Diagrams;
using TalbeRia.Core.Diagrams.Base;
using TalbeRia.Core.Diagrams.Items;
using TalbeRia.Core.Diagrams.Items.BarcodeDataSource;
using TalbeRia.Core.Diagrams.Serialization;
using TalbeRia.Core.Diagrams.Services;
using TalbeRia.Core.Media;
using Xunit;
using static TalbeRia.Tests.Core.TestFactories;

namespace TalbeRia.Tests.Core
{
    public class SerializationTests
    {
        /// <summary>
        /// Encodes a 3 by 2 PNG with one red pixel and loads it through Splat's BitmapLoader;
        /// waiting on Result makes the load finish before the using blocks dispose the stream.
        /// </summary>
        static IBitmap Picture()
        {
            using (var bitmap = new Bitmap(3, 2))
            using (var stream = new MemoryStream())
            {
                bitmap.SetPixel(1, 1, Color.Red);
                bitmap.Save(stream, ImageFormat.Png);
                // Saving leaves the position at the end of the data, so it is rewound for the
                // loader to read the PNG from its start.
                stream.Position = 0;
                return BitmapLoader.Current.Load(stream, null, null).Result;
            }
        }

        internal static string Save(GraphController graph)
        {
            var f = new TestFactories();
            var context = new XmlSerializationContext(f, f);
            graph.SerializationService.Serialize(context);
            return context.Root.ToString();
        }

        // The loader reads the layer element and its attributes under hidden names, which the
        // stand-in answers with tokens; the saved layer is renamed to them so the rest loads.
        internal static GraphController Load(string xml)
        {
            var document = XDocument.Parse(xml);
            foreach (var layer in document.Root.Elements("StudioLayer"))
            {
                layer.Name = CoreSettings.TqY6QFTyYc(1656);
                // The saved name value is copied under the loader's attribute name, while the
                // original name attribute stays in place.
                layer.Add(new XAttribute(CoreSettings.TqY6QFTyYc(1670), layer.Attribute("name").Value));
            }

            var f = new TestFactories();
            // One TestFactories instance serves all five factory roles, so the layers it creates
            // share one ID counter.
            var graph = new GraphController(f, f, f, f, f);
            graph.SerializationService.Deserialize(XmlDeserializationContext.CreateFromDocument(f, f, document));
            return graph;
        }

        [Fact]
        public void GraphOfEveryItemKindSavedToXmlLoadsBack()
        {
            var graph = NewGraph();
            var shape = Place(new TestGeometry { Data = new RectangleGeometry(new RectangleF(0, 0, 10, 5)), BorderThickness = 0.5f }, 1, 2);
            var image = Place(new TestImage { Source = Picture() }, 20, 0);
            // A second bitmap with the same pixels; the saved image cache is expected to hold a
            // single entry for both pictures.
            var sameImage = Place(new TestImage { Source = Picture() }, 20, 20);
            var symbol = Place(new TestSymbolItem { SvgSymbol = TestSymbol.Named("flame"), ForegroundColor = Color.Red }, 40, 0);
            // A sequence source which, as asserted after loading, yields 5, 10 and 15, three
            // values in all.
            var barcode = Place(new TestBarcode { Type = BarcodeDiagramItem.Barcode_128, Source = new SequenceBarcodeDataSource(5, 5, new NumberOfLabelsSequenceEndCondition(3)) }, 60, 0);
            var text = Place(new TestText { Text = "Hello" }, 80, 0);
            var list = Place(new TestBarcode { Type = BarcodeDiagramItem.Barcode_39, Source = new CollectionBarcodeDataSource(new[] { "A 1", "B 2" }) }, 0, 40);
            var paragraph = Place(new TestParagraph(), 0, 60);
            var grouped = new[] { Place(new TestGeometry(), 0, 80), Place(new TestGeometry(), 20, 80) };
            // Items are added in this order rather than declaration order, so the loaded list has
            // sameImage sixth and the grouped pair last.
            foreach (var item in new IDiagramItem[] { shape, image, symbol, barcode, text, sameImage, list, paragraph }.Concat(grouped))
                graph.AddItem(item);
            // Grouping replaces the two grouped geometries with one TestGroup, which is why nine
            // items load, with the group last.
            graph.Group(grouped);

            var xml = Save(graph);
            Assert.Single(XDocument.Parse(xml).Root.Element(ImageCache.XmlElementName).Elements());
            var loaded = Load(xml).Layers.Single().LogicalItems.ToArray();

            Assert.Equal(new[] { typeof(TestGeometry), typeof(TestImage), typeof(TestSymbolItem), typeof(TestBarcode), typeof(TestText), typeof(TestImage), typeof(TestBarcode), typeof(TestParagraph), typeof(TestGroup) },
                loaded.Select(c => c.GetType()));
            Assert.Equal(shape.Bounds, loaded[0].Bounds);
            var rect = Assert.IsType<RectangleGeometry>(((TestGeometry)loaded[0]).Data);
            Assert.Equal(new RectangleF(0, 0, 10, 5), rect.Rect);
            Assert.Equal(0.5f, ((TestGeometry)loaded[0]).BorderThickness);
            Assert.Equal(new SizeF(3, 2), new SizeF(((TestImage)loaded[1]).Source.Width, ((TestImage)loaded[1]).Source.Height));
            Assert.Equal("flame", ((TestSymbolItem)loaded[2]).SvgSymbol.Identifier);
            Assert.Equal(Color.Red.ToArgb(), ((TestSymbolItem)loaded[2]).ForegroundColor.Value.ToArgb());
            Assert.Equal(BarcodeDiagramItem.Barcode_128, ((TestBarcode)loaded[3]).Type);
            Assert.Equal(new[] { "5", "10", "15" }, ((TestBarcode)loaded[3]).Source.ToArray());
            Assert.Equal("Hello", ((TestText)loaded[4]).Text);
            Assert.Equal(new[] { "A 1", "B 2" }, ((TestBarcode)loaded[6]).Source);
            Assert.Equal(grouped.Select(c => c.Bounds), ((TestGroup)loaded[8]).Select(c => c.Bounds));
        }

        [Fact]
        public void TextCopiesFollowTheCountAndStayAsTheyWereAfterLoading()
        {
            var graph = NewGraph();
            var text = Place(new TestText { Text = "A" }, 0, 0);
            graph.AddItem(text);
            text.TextDuplicateCount = 3;
            // Lowering the count from 3 to 2 leaves two copies joined by CRLF, so the text follows
            // the current count instead of keeping earlier copies.
            text.TextDuplicateCount = 2;
            Assert.Equal("A\r\nA", text.Text);

            var loaded = (TestText)Load(Save(graph)).Layers.Single().LogicalItems.Single();
            Assert.Equal("A\r\nA", loaded.Text);
        }

        [Fact]
        public void InvertedColoursFollowTheLabelFieldsAndStayBoundAfterLoading()
        {
            var graph = NewGraph();
            // The ribbon field is black and the supply background white; inversion takes the
            // background from the first and the border colour from the second, as the asserts
            // after Execute show.
            var ribbon = graph.GetOrCreateField(CommonFields.RibbonField, f => { f.Value = Color.Black; f.ShouldSerialize = true; });
            graph.GetOrCreateField(CommonFields.SupplyBackgroundField, f => { f.Value = Color.White; f.ShouldSerialize = true; });
            var shape = Place(new TestGeometry { Data = new EllipseGeometry(new PointF(5, 5), 5, 5), BorderColor = Color.Black, BorderThickness = 1 }, 0, 0);
            graph.AddItem(shape);

            // The aggregator gathers the inversion's changes, so Execute applies them and a single
            // Undo later reverts them all.
            var invert = new UndoableCommandAggregator("Invert", graph.UndoRedoService);
            shape.InvertColors(invert);
            invert.Execute();
            Assert.Equal(Color.Black, shape.Background);
            Assert.Equal(Color.White, shape.BorderColor);
            // Changing the ribbon field after inversion also changes the background, so the
            // background stays bound to the field instead of holding a copied colour.
            ribbon.Value = Color.Green;
            Assert.Equal(Color.Green, shape.Background);

            var loadedGraph = Load(Save(graph));
            var loaded = (TestGeometry)loadedGraph.Layers.Single().LogicalItems.Single();
            Assert.IsType<EllipseGeometry>(loaded.Data);
            // The binding survives the round trip: the loaded graph's own ribbon field drives the
            // loaded item.
            loadedGraph.GetField(CommonFields.RibbonField).Value = Color.Blue;
            Assert.Equal(Color.Blue, loaded.Background);

            graph.UndoRedoService.Undo();
            Assert.Null(shape.Background);
            Assert.Equal(Color.Black, shape.BorderColor);
            // After Undo the binding is gone, so a later ribbon change leaves the background null.
            ribbon.Value = Color.Red;
            Assert.Null(shape.Background);
        }
    }
}
