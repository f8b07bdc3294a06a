/*
 * Round-trips a TestDocument through XML serialization and checks that paragraph formatting, runs
 * built from markup and field bindings come back in a fresh document. Each test serializes into an
 * XElement named after the document. It then reparses that element's text, so the loaded document
 * shares no objects with the saved one, and deserializes it into a new TestDocument.
 */
using System.Drawing;
using System.Linq;
using System.Xml.Linq;
using TalbeRia.Core.Diagrams;
using TalbeRia.Core.Diagrams.Base;
using TalbeRia.Core.Diagrams.Documents;
using TalbeRia.Core.Diagrams.Fields;
using TalbeRia.Core.Diagrams.Serialization;
using Xunit;

namespace TalbeRia.Tests.Core
{
    public class DocumentTests
    {
        [Fact]
        public void DocumentWithMarkupSpacingAndABoundColourSavesAndLoads()
        {
            // ShouldSerialize is set so the binding is written with the paragraph. Binding takes
            // the field's value at once, which is why TextColor is already red before saving.
            var ribbon = new Field(CommonFields.RibbonField, Color.Red) { ShouldSerialize = true };
            var document = new TestDocument();
            var paragraph = document.CreateParagraph();
            paragraph.LineSpacing = new LineSpacing(1.5f, true);
            paragraph.TextAlignment = TextAlignment.Center;
            // CreateRuns splits the markup through the factory: "a<b>B</b>c" gives three runs,
            // "a", a bold "B" and "c", which the checks after loading compare by Text and IsBold.
            foreach (var run in ParagraphModel.CreateRuns("a<b>B</b>c", new SimpleItemFactory<IInlineModel>("Run", paragraph.CreateRun)))
                paragraph.AddInline(run);
            paragraph.BindPropertyToField(PropertyNames.Foreground, ribbon);
            document.AddParagraph(paragraph);
            Assert.Equal(Color.Red, paragraph.TextColor);

            var info = new XmlSerializationInfo(null, null, new XElement(document.ElementName));
            document.Serialize(info);
            var loaded = new TestDocument();
            // Parsing the saved text again, instead of passing info.Element on, makes the load
            // depend only on the serialized form.
            loaded.Deserialize(new XmlSerializationInfo(null, null, XElement.Parse(info.Element.ToString())));

            var back = loaded.Paragraphs.Single();
            // LineSpacing(1.5f, true) is expected to print as "1.5p" and to keep IsAbsolute after
            // the round trip.
            Assert.Equal("1.5p", back.LineSpacing.ToString());
            Assert.True(back.LineSpacing.IsAbsolute);
            Assert.Equal(TextAlignment.Center, back.TextAlignment);
            Assert.Equal(new[] { "a", "B", "c" }, back.Inlines.Cast<RunModel>().Select(r => r.Text));
            Assert.Equal(new[] { false, true, false }, back.Inlines.Cast<RunModel>().Select(r => r.IsBold));
            var binding = back.GetPropertyBinding(PropertyNames.Foreground);
            Assert.Equal(CommonFields.RibbonField, binding.Field.Name);
            // Changing the loaded field's value must reach the paragraph, so the binding is live
            // after loading rather than a colour fixed at load time.
            binding.Field.Value = Color.Blue;
            Assert.Equal(Color.Blue, back.TextColor);
        }

        [Fact]
        public void AColourBoundBeforeTheRibbonHasOneKeepsItsBindingWhenSaved()
        {
            var document = new TestDocument();
            var paragraph = document.CreateParagraph();
            // The field's value is null, so there is no colour to write; the binding must still
            // come back, found by the field's name.
            paragraph.BindPropertyToField(PropertyNames.Foreground, new Field(CommonFields.RibbonField, null) { ShouldSerialize = true });
            document.AddParagraph(paragraph);

            var info = new XmlSerializationInfo(null, null, new XElement(document.ElementName));
            document.Serialize(info);
            var loaded = new TestDocument();
            loaded.Deserialize(new XmlSerializationInfo(null, null, XElement.Parse(info.Element.ToString())));

            Assert.Equal(CommonFields.RibbonField, loaded.Paragraphs.Single().GetPropertyBinding(PropertyNames.Foreground)?.Field.Name);
        }

        [Fact]
        public void ParagraphMarkupLoadsItsRunsOnceAndCanBeCleared()
        {
            var document = new TestDocument();
            var paragraph = document.CreateParagraph();
            paragraph.InlineSource = "a<b>B</b>c";
            document.AddParagraph(paragraph);
            var info = new XmlSerializationInfo(null, null, new XElement(document.ElementName));
            document.Serialize(info);

            // Loads a saved element into a new document and returns the texts of its single
            // paragraph's runs.
            string[] LoadedRuns(XElement saved)
            {
                var loaded = new TestDocument();
                loaded.Deserialize(new XmlSerializationInfo(null, null, saved));
                return loaded.Paragraphs.Single().Inlines.Cast<RunModel>().Select(r => r.Text).ToArray();
            }
            // With both the runs and the markup saved, the result is still three runs, not six, so
            // the markup does not add its runs a second time.
            Assert.Equal(new[] { "a", "B", "c" }, LoadedRuns(XElement.Parse(info.Element.ToString())));
            // Markup saved without its runs still gives them.
            var markupOnly = XElement.Parse(info.Element.ToString());
            // Removing every Run element leaves only the markup, and the loaded paragraph must
            // rebuild the same three runs from it.
            markupOnly.Descendants("Run").Remove();
            Assert.Equal(new[] { "a", "B", "c" }, LoadedRuns(markupOnly));

            // Setting the markup to null is expected to clear every inline.
            paragraph.InlineSource = null;
            Assert.Empty(paragraph.Inlines);
        }
    }
}
