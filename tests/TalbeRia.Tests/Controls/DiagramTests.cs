/*
 * Tests Controls' diagram pieces on a graph built as the program's document builds it. A group
 * goes through an XML round trip and is ungrouped again. Rich-text runs and line breaks are
 * written and read back. The property panel follows a two-item selection.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Xml.Linq;
using TalbeRia.Controls.Diagrams;
using TalbeRia.Controls.Diagrams.PropertyInformationProvider;
using TalbeRia.Controls.Diagrams.Visuals.Telerik;
using TalbeRia.Core.Diagrams.Base;
using TalbeRia.Core.Diagrams.Documents;
using TalbeRia.Core.Diagrams.Serialization;
using TalbeRia.Tests.Core;
using Xunit;
using static TalbeRia.Tests.Core.TestFactories;

namespace TalbeRia.Tests.Controls
{
    public class DiagramTests
    {
        [Fact]
        public void AGroupCutAsXmlComesBackAsAGroupThatUngroupsIntoItsLayer()
        {
            var graph = ControlsTestFactories.NewDocumentGraph();
            var a = Place(new TestText { Text = "a" }, 0, 0);
            var b = Place(new TestText { Text = "b" }, 20, 0);
            graph.AddItem(a);
            graph.AddItem(b);
            graph.Group(new IDiagramItem[] { a, b });
            // After Group, the top layer holds one logical item, the group itself.
            var group = graph.Layers.TopLayer.LogicalItems.Single();

            // Written as the clipboard and a saved label write an item, read by Core's factory.
            var factory = new XmlDiagramItemFactory(new ControlsTestFactories());
            // The element takes the group's ElementName, which the factory reads back to choose
            // the item type.
            var xml = new XElement(group.ElementName);
            group.Serialize(new XmlSerializationInfo(factory, null, xml));
            // The group is removed first, so after the paste and the ungroup the layer holds only
            // the pasted copy's children.
            graph.RemoveItem(group);
            // Going through ToString and Parse reads the item from text, as it comes back from a
            // clipboard or a file.
            var copy = new XmlSerializationInfo(factory, null, XElement.Parse(xml.ToString())).DeserializeDiagramItem();

            var pasted = Assert.IsType<GroupDiagramItem>(copy);
            graph.AddItem(pasted);
            graph.Ungroup(pasted);
            // Ungroup returns the children to the top layer in their original order, a then b.
            Assert.Equal(new[] { "a", "b" }, graph.Layers.TopLayer.LogicalItems.Cast<TestText>().Select(t => t.Text));
        }

        [Fact]
        public void TheRichTextModelReadsTheRunsAndLineBreaksCoreWrites()
        {
            var document = new RadDocumentModel();
            var paragraph = document.CreateParagraph();
            // CreateRuns splits the markup into runs: "one<b>two</b>" gives a plain "one" and a
            // bold "two". The factory passes paragraph.CreateRun, so the runs come out as the
            // document's own run type.
            foreach (var run in ParagraphModel.CreateRuns("one<b>two</b>", new SimpleItemFactory<IInlineModel>("Run", paragraph.CreateRun)))
                paragraph.AddInline(run);
            paragraph.AddInline(paragraph.CreateLineBreak());
            document.AddParagraph(paragraph);

            // No item factories are passed; the test relies on the document's serialization not
            // needing them.
            var info = new XmlSerializationInfo(null, null, new XElement(document.ElementName));
            document.Serialize(info);
            var loaded = new RadDocumentModel();
            loaded.Deserialize(new XmlSerializationInfo(null, null, XElement.Parse(info.Element.ToString())));

            var inlines = loaded.Paragraphs.Single().Inlines.ToArray();
            // Two runs and then the line break must come back in order and with their concrete
            // types.
            Assert.Equal(new[] { typeof(RadRunModel), typeof(RadRunModel), typeof(RadLineBreakModel) }, inlines.Select(i => i.GetType()));
            Assert.Equal(new[] { false, true }, inlines.OfType<RunModel>().Select(r => r.IsBold));
        }

        [Fact]
        public void ThePropertyPanelShowsTheSelectionsSharedValueAndFollowsItsChanges()
        {
            var graph = ControlsTestFactories.NewDocumentGraph();
            var a = Place(new TestText { Text = "a", IsBold = true }, 0, 0);
            var b = Place(new TestText { Text = "b", IsBold = true }, 20, 0);
            graph.AddItem(a);
            graph.AddItem(b);
            graph.SelectionService.SelectMany(new IDiagramItem[] { a, b });

            // Properties is read through dynamic, since it exposes the selection's properties by
            // name at run time. A name no item has reads as null instead of throwing.
            dynamic panel = new InformationTool(graph.SelectionService.Selection).Properties;
            var changed = new List<string>();
            ((INotifyPropertyChanged)panel).PropertyChanged += (s, e) => changed.Add(e.PropertyName);
            Assert.True((bool)panel.IsBold);
            Assert.Null(panel.NoSuchProperty);

            // Mixed values show blank; once they agree again the panel shows the new value.
            b.IsBold = false;
            Assert.Null(panel.IsBold);
            a.IsBold = false;
            Assert.False((bool)panel.IsBold);
            // Exactly two notifications arrive, one for each change of IsBold.
            Assert.Equal(new[] { "IsBold", "IsBold" }, changed);
        }
    }
}
