using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using TalbeRia.Core.Diagrams.Base;
using TalbeRia.Core.Diagrams.Serialization;

namespace TalbeRia.Core.Diagrams.Documents
{
    /// <summary>
    /// A class that represents a document model.
    /// </summary>
    public abstract class DocumentModel : FieldBindableBase, IXmlSerializable
    {
        List<ParagraphModel> _paragraphs;

        /// <summary>
        /// Initializes a new instance of the <see cref="DocumentModel"/> class.
        /// </summary>
        protected DocumentModel()
        {
            _paragraphs = new List<ParagraphModel>();
        }

        /// <summary>
        /// Gets the name of the XML element used when serializing.
        /// </summary>
        public static string XmlElementName => "fd";

        /// <summary>
        /// Gets the name of the XML element used when serializing this instance.
        /// </summary>
        public string ElementName => XmlElementName;

        /// <summary>
        /// Gets the children of this element.
        /// </summary>
        public override IReadOnlyCollection<ILogicalItem> Children => _paragraphs;

        /// <summary>
        /// Gets a read-only collection containing the paragraphs owned by this document.
        /// </summary>
        public IReadOnlyList<ParagraphModel> Paragraphs => _paragraphs;

        /// <summary>
        /// Adds a paragraph to the end of the document.
        /// </summary>
        /// <param name="paragraph">The paragraph to be added.</param>
        public void AddParagraph(ParagraphModel paragraph)
        {
            // Each added paragraph is watched so that edits inside it are reported as a change to
            // Paragraphs; adding the same paragraph twice subscribes twice.
            paragraph.PropertyChanged += OnParagraphPropertyChanged;

            _paragraphs.Add(paragraph);
        }

        /// <summary>
        /// Removes a paragraph from the document.
        /// </summary>
        /// <param name="paragraph">The paragraph to be removed.</param>
        public bool RemoveParagraph(ParagraphModel paragraph)
        {
            // The handler is detached even when the paragraph was not in the list, which does no
            // harm.
            paragraph.PropertyChanged -= OnParagraphPropertyChanged;

            return _paragraphs.Remove(paragraph);
        }

        /// <summary>
        /// Serializes the specified object to the specified XML serialization info.
        /// </summary>
        public void Serialize(XmlSerializationInfo info)
        {
            foreach (var paragraph in _paragraphs)
                info.AddSubitem(paragraph);
        }

        /// <summary>
        /// Deserializes the specified object from the specified XML deserialization info.
        /// </summary>
        public void Deserialize(XmlSerializationInfo info)
        {
            // ToList reads all subitems first, so the paragraphs are added only after the whole
            // sequence has been read.
            foreach (var paragraph in info.GetSubitems(CreateParagraphModelFactory()).ToList())
            {
                AddParagraph(paragraph);
                // Parent is set only when loading, not by AddParagraph, so callers adding
                // paragraphs themselves must set Parent.
                paragraph.Parent = this;
            }
        }

        /// <summary>
        /// Builds the document into a usable format.
        /// </summary>
        public virtual object Build() => null;

        /// <summary>
        /// Creates a new paragraph for the document.
        /// </summary>
        public abstract ParagraphModel CreateParagraph();

        protected abstract IItemFactory<ParagraphModel> CreateParagraphModelFactory();

        /// <summary>
        /// Change events from paragraphs are reported under a single Paragraphs name, whichever
        /// property changed.
        /// </summary>
        private void OnParagraphPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Notify that the document has changed.
            NotifyPropertyChanged("Paragraphs");
        }
    }
}
