/*
 * Supplies the smallest concrete diagram items, rich-text models and factories that
 * GraphController needs, so tests can build, edit and serialize graphs. TestFactories implements
 * all five factory interfaces that the controller and the XML contexts take. Its static NewGraph
 * and Place helpers build a graph and set an item's bounds. Operations these classes do not
 * support either throw NotSupportedException or do nothing.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Threading.Tasks;
using TalbeRia.Core.Diagrams;
using TalbeRia.Core.Diagrams.Base;
using TalbeRia.Core.Diagrams.Documents;
using TalbeRia.Core.Diagrams.Items;
using TalbeRia.Core.Diagrams.Serialization;

namespace TalbeRia.Tests.Core
{
    // The concrete items and factories that Controls and Infrastructure give the graph, reduced to
    // what Core's own item classes leave abstract (no visuals).
    class TestGeometry : GeometryDiagramItem { }

    class TestImage : ImageDiagramItem { }

    class TestSymbolItem : SymbolDiagramItem { }

    class TestBarcode : BarcodeDiagramItem
    {
        /// <summary>
        /// Defaults to true and feeds AddChecksum, so a test can turn the barcode checksum off for
        /// a single item.
        /// </summary>
        public bool Checksum { get; set; } = true;
        public override bool AddChecksum => Checksum;
    }

    class TestText : ScalableTextDiagramItem
    {
        public override IParagraphDiagramItem ConvertToParagraph() => throw new NotSupportedException();
        protected override float CalculateLineSpacing() => 1;
    }

    class TestParagraph : ParagraphDiagramItem
    {
        protected override DocumentModel CreateDocumentModel() => new TestDocument();
        public override IScalableTextDiagramItem ConvertToScalableText() => throw new NotSupportedException();
        public override void SetText(string text, bool isBold = false, bool isItalic = false, bool isUnderline = false, Color textColor = default, string fontFamily = "", double fontSize = double.NaN, TextAlignment textAlignment = TextAlignment.Left) => throw new NotSupportedException();
        /// <summary>
        /// No rich-text formats: the RTF getter returns an empty string, and the RTF, XAML and
        /// model setters ignore their input.
        /// </summary>
        protected override string GetDocumentAsRtf() => "";
        protected override void SetDocumentAsRtf(string rtfText) { }
        protected override void SetDocumentAsXaml(string xamlText) { }
        public override void UpdateTextDataDrivenNextRecord(string text) { }
        protected override void SetDocumentFromModel(DocumentModel model, bool keepModel) { }
    }

    // The rich-text model as Controls implements it, without the editor behind it.
    class TestDocument : DocumentModel
    {
        public override ParagraphModel CreateParagraph() => new TestParagraphModel(this);
        /// <summary>
        /// Each model factory pairs an element name with its create method: Paragraph here, and Run
        /// for inlines.
        /// </summary>
        protected override IItemFactory<ParagraphModel> CreateParagraphModelFactory() => new SimpleItemFactory<ParagraphModel>("Paragraph", CreateParagraph);
    }

    class TestParagraphModel : ParagraphModel
    {
        public TestParagraphModel(DocumentModel document) : base(document) { }
        public override LineBreakModel CreateLineBreak() => throw new NotSupportedException();
        public override RunModel CreateRun() => new TestRun(this);
        protected override IItemFactory<IInlineModel> CreateInlineModelFactory() => new SimpleItemFactory<IInlineModel>("Run", CreateRun);
    }

    class TestRun : RunModel
    {
        public TestRun(ParagraphModel parent) : base(parent) { }
    }

    class TestGroup : CompositeDiagramItem, IGroupDiagramItem
    {
        /// <summary>
        /// Maps each subitem to its SubitemInformation. A subitem missing from the map throws
        /// KeyNotFoundException, and a group made with null info, as CreatGroupDiagramItem makes
        /// one, throws on any lookup.
        /// </summary>
        readonly IReadOnlyDictionary<IDiagramItem, SubitemInformation> info;
        public TestGroup(IReadOnlyDictionary<IDiagramItem, SubitemInformation> info) { this.info = info; }
        public override string ElementName => "group";
        public SubitemInformation GetSubitemInformation(IDiagramItem subitem) => info[subitem];
    }

    class TestSymbol : ISymbol
    {
        public string Identifier { get; private set; }
        public Task<string> GetContent() => Task.FromResult("<svg id='" + Identifier + "'/>");
        /// <summary>
        /// Only the identifier is written, as element content, and Deserialize reads it back;
        /// because CreateSymbol ignores its argument, a loaded symbol gets its identifier from
        /// here.
        /// </summary>
        public void Serialize(XmlSerializationInfo info) => info.AddContent(Identifier);
        public void Deserialize(XmlSerializationInfo info) => Identifier = info.GetContent();
        public static TestSymbol Named(string id) => new TestSymbol { Identifier = id };
    }

    class TestFactories : IDiagramLayerFactory, ISelectionItemFactory, IGroupDiagramItemFactory, IDiagramItemFactory, ISymbolFactory
    {
        /// <summary>
        /// Holds the next layer ID: Create hands it out and increments it, and Create(id) sets it
        /// first. So Create(5) gives layer 5 and the following Create gives 6, while Reset starts
        /// again at 0.
        /// </summary>
        int layerId;
        public void Reset() => layerId = 0;
        public IDiagramLayer Create() => new DiagramLayer(layerId++);
        public IDiagramLayer Create(int id) { layerId = id; return Create(); }
        /// <summary>
        /// Implemented explicitly because ISelectionItemFactory's Create() differs from
        /// IDiagramLayerFactory's only in its return type.
        /// </summary>
        ICompositeDiagramItem ISelectionItemFactory.Create() => new CompositeDiagramItem();
        public IGroupDiagramItem Create(IReadOnlyDictionary<IDiagramItem, SubitemInformation> info) => new TestGroup(info);
        public IGeometryDiagramItem CreateGeometryDiagramItem() => new TestGeometry();
        public IImageDiagramItem CreateImageDiagramItem() => new TestImage();
        public ISymbolDiagramItem CreateSymbolDiagramItem() => new TestSymbolItem();
        public IBarcodeDiagramItem CreateBarcodeDiagramItem() => new TestBarcode();
        public IParagraphDiagramItem CreateParagraphDiagramItem() => new TestParagraph();
        public IScalableTextDiagramItem CreateScalableTextDiagramItem() => new TestText();
        public ICompositeDiagramItem CreateCompositeDiagramItem() => new CompositeDiagramItem();
        public IGroupDiagramItem CreatGroupDiagramItem() => new TestGroup(null);
        public IScalableCurvedTextDiagramItem CreateScalableCurvedTextDiagramItem() => throw new NotSupportedException();
        public ISymbol CreateSymbol(string serialized) => new TestSymbol();

        public static GraphController NewGraph()
        {
            var f = new TestFactories();
            // The same instance fills all five factory parameters.
            return new GraphController(f, f, f, f, f);
        }

        public static T Place<T>(T item, float x, float y, float w = 10, float h = 10) where T : IDiagramItem
        {
            // UpdateBounds computes the state for the new rectangle and ApplyState applies it; the
            // item is returned so it can be placed inline, with width and height defaulting to 10.
            item.ApplyState(item.UpdateBounds(new RectangleF(x, y, w, h)));
            return item;
        }
    }
}
