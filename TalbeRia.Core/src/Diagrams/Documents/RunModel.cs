namespace TalbeRia.Core.Diagrams.Documents
{
    using Serialization;

    /// <summary>
    /// Represents the base model for text runs.
    /// </summary>
    public abstract class RunModel : TextModelBase, IInlineModel
    {
        private string text;
        private ParagraphModel paragraph;

        /// <summary>
        /// Initializes a new instance of the <see cref="RunModel"/> class.
        /// </summary>
        /// <param name="parent">The parent paragraph.</param>
        public RunModel(ParagraphModel parent)
        {
            this.paragraph = parent;
        }

        /// <inheritdoc />
        public ParagraphModel ParentParagraph => this.paragraph;

        /// <inheritdoc />
        public override string ElementName => "Run";

        /// <summary>
        /// Gets or sets the text for this run.
        /// </summary>
        public string Text
        {
            get => this.text;
            // The change goes through SetProperty, so OnTextChanged and change notification fire
            // for the new text.
            set => this.SetProperty(ref this.text, value, this.OnTextChanged, "Text");
        }

        /// <summary>
        /// Invoked whenever the <see cref="Text"/> property is changed.
        /// </summary>
        /// <param name="oldText">The old value assigned to the <see cref="Text"/> property.</param>
        /// <param name="newText">The new value assigned to the <see cref="Text"/> property.</param>
        protected virtual void OnTextChanged(string oldText, string newText)
        {
        }

        /// <inheritdoc />
        public override void Serialize(XmlSerializationInfo info)
        {
            // Text is always written, even when null or empty. It comes before the base font and
            // colour properties.
            this.SerializeProperty("Text", info, true, () => this.Text);
            base.Serialize(info);
        }

        /// <inheritdoc />
        public override void Deserialize(XmlSerializationInfo info)
        {
            // Text is read before the base properties, mirroring the order in Serialize.
            this.DeserializeProperty("Text", info, name => this.Text = info.ReadStringProperty(name));

            base.Deserialize(info);
        }
    }
}
