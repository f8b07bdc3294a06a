/*
 * Tests CSV data sources end to end: reading columns and record counts from a file or a string,
 * building column and row-range views, and keeping a source's data through saving and reopening a
 * label. Items bound to a view get their text from it when a page-changed message is dispatched
 * through the graph. Each graph comes from NewGraph with the source added first, and temporary
 * files are deleted in finally blocks.
 */
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading;
using TalbeRia.Core.Diagrams;
using TalbeRia.Core.Diagrams.Data.Csv;
using TalbeRia.Core.Diagrams.Documents;
using TalbeRia.Core.Diagrams.Messaging;
using Xunit;
using static TalbeRia.Tests.Core.TestFactories;

namespace TalbeRia.Tests.Core
{
    public class CsvTests
    {
        /// <summary>
        /// A header and three records. The second record's field is quoted because it holds a
        /// comma, and the last record has only one field.
        /// </summary>
        const string Csv = "code,name\r\n1,\"Smith, J\"\r\n2,Doe\r\n3\r\n";

        [Fact]
        public void CsvFileWithHeadersIsReadIntoADataView()
        {
            var path = Path.GetTempFileName();
            // Kept so that finally can put the thread's own context back after the preview test
            // replaces it.
            var context = SynchronizationContext.Current;
            try
            {
                File.WriteAllText(path, Csv);
                var csv = new CsvDataSource { HasHeaders = true, DataProvider = new CsvDataSource.FileCsvDataProvider(path) };

                Assert.Equal(new[] { "code", "name" }, csv.GetColumns().Result);
                // Two is expected although three records follow the header: "3" has fewer fields
                // than the two headers.
                Assert.Equal(2, csv.GetLength().Result);
                // Read with another separator, every row is one whole field.
                csv.ValueSeparator = ';';
                // With ';' nothing splits, so the header and every record are one field each, and
                // all three records are counted.
                Assert.Equal(3, csv.GetLength().Result);
                csv.ValueSeparator = ',';

                // The preview adds its rows on the caller's synchronization context, as on the UI thread.
                SynchronizationContext.SetSynchronizationContext(new SynchronizationContext());
                var view = csv.GeneratePreview().Result.DataView;
                var name = view.Columns[1];
                Assert.Equal("name", name.Name);
                Assert.Equal(new[] { "Smith, J", "Doe" }, view.Rows.Select(r => r[name]));
                Assert.Equal("Doe", view.GetRowDescriptor().GetProperties()["name"].GetValue(view.Rows[1]));
            }
            finally
            {
                // Without this, later tests on the same thread would run under the plain context
                // set above.
                SynchronizationContext.SetSynchronizationContext(context);
                File.Delete(path);
            }
        }

        [Fact]
        public void ViewsSelectAColumnAndARangeOfRows()
        {
            var csv = new CsvDataSource { HasHeaders = true, DataProvider = new CsvDataSource.TextCsvDataProvider(Csv) };

            Assert.Equal(new[] { "Smith, J", "Doe" }, csv.CreateViewBuilder().SelectColumn("name").Build());
            // Filter(1, 1) keeps just the record at index 1, counted from zero after the header,
            // so the code column gives "2".
            var range = csv.CreateViewBuilder().SelectColumn("code").Filter(1, 1).Build();
            Assert.Equal(new[] { "2" }, range);
            Assert.Equal(1, range.GetLength().Result);
            // The view's query is evaluated against a graph that holds its source.
            Assert.Equal(new[] { "2" }, range.Query.CreateDataView(GraphWith(csv)));
        }

        /// <summary>
        /// Adds the source to a new graph, so that bound items and queries can reach it.
        /// </summary>
        static TalbeRia.Core.Diagrams.GraphController GraphWith(CsvDataSource csv)
        {
            var graph = NewGraph();
            graph.AddDataSource(csv);
            return graph;
        }

        [Theory]
        [InlineData(CsvEmbedMode.Full, true, false)]
        [InlineData(CsvEmbedMode.Partial, false, false)]
        [InlineData(CsvEmbedMode.None, false, false)]
        [InlineData(CsvEmbedMode.Full, false, true)]
        public void SavedLabelKeepsItsCsvData(CsvEmbedMode mode, bool hasHeaders, bool referencedAfterOpening)
        {
            var path = Path.GetTempFileName();
            try
            {
                // The quoted field decodes to x, "q": the comma is kept and each doubled quote
                // becomes one.
                File.WriteAllText(path, (hasHeaders ? "a,b,c\n" : "") + "1,\"x, \"\"q\"\"\",y\n2,z,w\n");
                var csv = new CsvDataSource { Name = "data", HasHeaders = hasHeaders, EmbedMode = mode, DataProvider = new CsvDataSource.FileCsvDataProvider(path) };
                // Taken by index rather than name because, without headers, the column names are
                // not "a", "b" and "c".
                var column = csv.GetColumns().Result[1];
                var graph = GraphWith(csv);
                var text = Place(new TestText(), 0, 0);
                graph.AddItem(text);
                text.ChangeDataSource(csv.CreateViewBuilder().SelectColumn(column).Build());

                // Saved, opened and saved again as it was opened, or with its embedded text set to be referenced.
                var opened = SerializationTests.Load(SerializationTests.Save(graph));
                // Makes the reopened, embedded copy reference its data instead of embedding it
                // before the second save.
                if (referencedAfterOpening)
                    ((CsvDataSource)opened.DataSources.Single()).EmbedMode = CsvEmbedMode.None;
                var loadedGraph = SerializationTests.Load(SerializationTests.Save(opened));
                var loaded = (CsvDataSource)loadedGraph.DataSources.Single();
                Assert.Equal("x, \"q\"", ((TestText)loadedGraph.Layers.Single().LogicalItems.Single()).Text);

                Assert.Equal(csv.ID, loaded.ID);
                // None keeps only the file reference, which still loads because the temporary file
                // lives until finally. The referenced-after-opening case still expects a provider
                // that is not a file provider, with its data intact.
                Assert.Equal(mode == CsvEmbedMode.None, loaded.DataProvider is CsvDataSource.FileCsvDataProvider);
                Assert.Equal(new[] { "x, \"q\"", "z" }, loaded.CreateViewBuilder().SelectColumn(column).Build());
            }
            finally
            {
                File.Delete(path);
            }
        }

        /// <summary>Three texts on the column of a CSV; the first shows the label's own record, the others the records after it.</summary>
        private static (TalbeRia.Core.Diagrams.GraphController, TestText[]) NextRecordTexts(string records)
        {
            var csv = new CsvDataSource { Name = "d", HasHeaders = true, DataProvider = new CsvDataSource.TextCsvDataProvider("v\n" + records) };
            var graph = GraphWith(csv);
            var texts = Enumerable.Range(0, 3).Select(i => Place(new TestText(), i * 20, 0)).ToArray();
            foreach (var text in texts)
            {
                graph.AddItem(text);
                text.ChangeDataSource(csv.CreateViewBuilder().SelectColumn("v").Build());
                // Only the first text shows the page's own record; the other two take the records
                // after it.
                text.IsNextRecordEnable = text != texts[0];
            }
            return (graph, texts);
        }

        [Fact]
        public void TextItemsTakeTheNextRecordsOfEachLabel()
        {
            // Three texts take three records per page, so page 1 starts at record index 3 and
            // shows "d", "e" and "f".
            var (graph, texts) = NextRecordTexts("a\nb\nc\nd\ne\nf\n");

            string[] Page(long page)
            {
                graph.DispatchMessage(new PayloadMessage<long>(DiagramMessage.PageChangedMessageId, "page", page));
                return texts.Select(t => t.Text).ToArray();
            }
            Assert.Equal(new[] { "a", "b", "c" }, Page(0));
            Assert.Equal(new[] { "d", "e", "f" }, Page(1));

            graph.RemoveItem(texts[1]);
            // With texts[1] gone, two texts remain and texts[2] moves up to the first next record.
            // Page 1 then starts at index 2, giving "c" and "d".
            Assert.Equal(1, texts[2].NextRecordNo);
            Assert.Equal(new[] { "c", "d" }, new[] { Page(1)[0], texts[2].Text });
        }

        [Fact]
        public void ACsvShorterThanALabelsNextRecordsPrintsItsRecordsAndLeavesTheRestBlank()
        {
            var (graph, texts) = NextRecordTexts("a\nb\n");

            graph.DispatchMessage(new PayloadMessage<long>(DiagramMessage.PageChangedMessageId, "page", 0));
            // Only two records exist, so the third text gets an empty string.
            Assert.Equal(new[] { "a", "b", "" }, texts.Select(t => t.Text));
        }

        [Fact]
        public void DataDrivenParagraphShowsEachPagesRecordInTheRibbonColour()
        {
            var csv = new CsvDataSource { Name = "d", HasHeaders = true, DataProvider = new CsvDataSource.TextCsvDataProvider("v\na\nb\n") };
            var graph = GraphWith(csv);
            // The ribbon field's colour is the paragraph's text colour, and a later change to the
            // field is followed, as the asserts below show.
            var ribbon = graph.GetOrCreateField(CommonFields.RibbonField, f => f.Value = Color.Red);
            var paragraph = Place(new TestParagraph(), 0, 0);
            graph.AddItem(paragraph);

            paragraph.ChangeDataSource(csv.CreateViewBuilder().SelectColumn("v").Build());
            var model = paragraph.DocumentSource.Paragraphs.Single();
            var run = (RunModel)model.Inlines.Single();
            Assert.Equal("a", run.Text);
            Assert.Equal(Color.Red, model.TextColor);

            // The same run object is updated in place, now with the record for page 1.
            graph.DispatchMessage(new PayloadMessage<long>(DiagramMessage.PageChangedMessageId, "page", 1));
            Assert.Equal("b", run.Text);
            ribbon.Value = Color.Blue;
            Assert.Equal(Color.Blue, model.TextColor);
        }

        [Fact]
        public void AParagraphBoundToACsvWithNoRecordsShowsTheFallbackText()
        {
            var csv = new CsvDataSource { Name = "d", HasHeaders = true, DataProvider = new CsvDataSource.TextCsvDataProvider("v\n") };
            var graph = GraphWith(csv);
            graph.GetOrCreateField(CommonFields.RibbonField, f => f.Value = Color.Red);
            var paragraph = Place(new TestParagraph(), 0, 0);
            graph.AddItem(paragraph);

            paragraph.ChangeDataSource(csv.CreateViewBuilder().SelectColumn("v").Build());
            // With a header and no records, the single run is expected to read "1".
            Assert.Equal("1", ((RunModel)paragraph.DocumentSource.Paragraphs.Single().Inlines.Single()).Text);
        }
    }
}
