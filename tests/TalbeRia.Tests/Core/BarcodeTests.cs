/*
 * Tests barcode items on Core's test graph. Sequence data sources drive the barcode's text, which
 * follows page messages while printing. Built-in validators accept or reject values per symbology
 * and per page. Removing a CSV data source unbinds the barcodes that read it.
 */
using System.Drawing;
using System.Linq;
using System.Threading.Tasks;
using TalbeRia.Core.Diagrams;
using TalbeRia.Core.Diagrams.Data.Csv;
using TalbeRia.Core.Diagrams.Items;
using TalbeRia.Core.Diagrams.Items.BarcodeDataSource;
using TalbeRia.Core.Diagrams.Messaging;
using Xunit;
using static TalbeRia.Tests.Core.TestFactories;

namespace TalbeRia.Tests.Core
{
    public class BarcodeTests
    {
        [Fact]
        public void SequenceIsGeneratedAndPrintedOneValuePerPage()
        {
            // The sequence starts at 8, steps by 1 and ends after 10. With LeadingZeroes = 2 and
            // TextBefore "A", the values 8, 9 and 10 read A008, A009 and A010.
            var sequence = new SequenceBarcodeDataSource(8, 1, new EndingValueSequenceEndCondition(10)) { LeadingZeroes = 2, TextBefore = "A" };
            Assert.Equal(new[] { "A008", "A009", "A010" }, sequence);
            Assert.Equal(3, sequence.GetLength().Result);
            // With a step of -3 and a limit of three labels, the sequence reads 7, 4, 1.
            Assert.Equal(new[] { "7", "4", "1" }, new SequenceBarcodeDataSource(7, -3, new NumberOfLabelsSequenceEndCondition(3)));
            // A default sequence gives the single value "1".
            Assert.Equal(new[] { "1" }, new SequenceBarcodeDataSource());

            var graph = NewGraph();
            var barcode = Place(new TestBarcode { Type = BarcodeDiagramItem.Barcode_128, Source = sequence }, 0, 0);
            graph.AddItem(barcode);
            // Once added to the graph, the barcode shows the first value.
            Assert.Equal("A008", barcode.Text);

            // Each item that answers the page-count request adds a Task<long>. Here only the
            // barcode answers, with its three values.
            var count = new RequestMessage<Task<long>>(DiagramMessage.GetPageCountMessageId, "count");
            graph.DispatchMessage(count);
            Assert.Equal(3, count.Responses.Single().Result);

            graph.DispatchMessage(new DiagramMessage(DiagramMessage.PrintStartedMessageId, "start"));
            // ToArray runs the page loop at once, between the start and completed messages; a lazy
            // Select would read the texts only after printing had ended.
            var printed = Enumerable.Range(0, 3).Select(page =>
            {
                graph.DispatchMessage(new PayloadMessage<long>(DiagramMessage.PageChangedMessageId, "page", page));
                return barcode.Text;
            }).ToArray();
            graph.DispatchMessage(new DiagramMessage(DiagramMessage.PrintCompletedMessageId, "end"));
            Assert.Equal(new[] { "A008", "A009", "A010" }, printed);
        }

        static TestBarcode Barcode(GraphController graph, string type, params string[] pages)
        {
            // The 30 by 10 size is not square, which matters for ODETTE_BCD_30 below.
            var barcode = Place(new TestBarcode { Type = type, Source = new CollectionBarcodeDataSource(pages) }, 0, 0, 30, 10);
            graph.AddItem(barcode);
            return barcode;
        }

        [Fact]
        public void EachSymbologyFamilyAcceptsAGoodValueAndRejectsABadOne()
        {
            var graph = NewGraph();
            // ASCII of up to 48 characters, control characters included.
            Assert.True(Barcode(graph, "ASCII", "AB\u001D12").Validate(null, null).IsValid);
            Assert.False(Barcode(graph, "ASCII", "Ä").Validate(null, null).IsValid);
            // Digits of 7 to 8, checksum required: page 2 is too short.
            var digits = Barcode(graph, "CASE_CODE_SCC_14", "1234567", "12345", "12345678");
            // Pages are numbered from 1: page 2, "12345", is shorter than seven digits.
            Assert.Equal(new[] { 2 }, digits.Validate(null, null).OffendingPages);
            // Validating pages 3 to 3 checks only "12345678", which passes.
            Assert.True(digits.Validate(3, 3).IsValid);
            digits.Checksum = false;
            // Turning the checksum off fails the symbology, because it requires one.
            Assert.False(digits.Validate(null, null).IsValid);
            // ASCII or digits, square only.
            Assert.False(Barcode(graph, "ODETTE_BCD_30", "A1").Validate(null, null).IsValid);
            // Placing the item again resizes it to 10 by 10, a square, and the same value then
            // passes.
            Assert.True(Place(Barcode(graph, "ODETTE_BCD_30", "A1"), 0, 0, 10, 10).Validate(null, null).IsValid);
            Assert.Equal("Digits of length between 7 and 8 digit(s) with checksum", digits.Validate(null, null).Validator.BuildDescription());

            // A symbology with no built-in validator is not checked.
            var code39 = Barcode(graph, BarcodeDiagramItem.Barcode_39, "anything");
            Assert.Null(code39.Validate(null, null));
            // The list holds only the invalid ones: the code 39 item, which has no validator, and
            // the square ODETTE item are left out.
            Assert.Equal(new[] { "ASCII", "CASE_CODE_SCC_14", "ODETTE_BCD_30" }, graph.GetInvalidBarcodes().Select(c => c.Validator.Symbology));
        }

        [Fact]
        public void RemovingADataSourceUnbindsTheBarcodesThatReadIt()
        {
            var graph = NewGraph();
            // With headers, the CSV text gives an id column with the rows 17 and 18.
            var csv = new CsvDataSource { Name = "Parts", HasHeaders = true, DataProvider = new CsvDataSource.TextCsvDataProvider("id\n17\n18\n") };
            Assert.True(graph.AddDataSource(csv));
            // A second source named "PARTS" is refused, so names are compared without regard to
            // case.
            Assert.False(graph.AddDataSource(new CsvDataSource { Name = "PARTS" }));

            var source = new DataViewBarcodeDataSource();
            source.ChangeDataSource(csv.CreateViewBuilder().SelectColumn("id").Build());
            var barcode = Place(new TestBarcode { Type = BarcodeDiagramItem.Barcode_128, Source = source }, 0, 0);
            graph.AddItem(barcode);
            // The barcode reads the first row of the selected column.
            Assert.Equal("17", barcode.Text);
            Assert.Single(csv.Views);

            // Removing the source also clears the barcode source's DataSource and drops the view
            // the source created.
            Assert.True(graph.RemoveDataSource(csv));
            Assert.Null(source.DataSource);
            Assert.Empty(csv.Views);
            Assert.Empty(graph.DataSources);
        }
    }
}
