using System;
using TalbeRia.Core.Diagrams.Serialization;

namespace TalbeRia.Core.Diagrams.Documents
{
    /// <summary>
    /// Represents an inline that should cause the document to go onto a new line.
    /// </summary>
    public abstract class LineBreakModel : LogicBindableBaseBindableBase, IInlineModel
    {
        /// <summary>
        /// Gets the name of the XML element used when serializing this instance.
        /// </summary>
        public string ElementName => "lb";

        /// <summary>
        /// Gets the text to be rendered to the current display.
        /// </summary>
        public string Text => Environment.NewLine;

        /// <summary>
        /// Deserializes the specified object from the specified XML deserialization info.
        /// </summary>
        public void Deserialize(XmlSerializationInfo info)
        {
        }

        /// <summary>
        /// Serializes the specified object to the specified XML serialization info.
        /// </summary>
        public void Serialize(XmlSerializationInfo info)
        {
        }
    }
}
