namespace TalbeRia.Core.Diagrams.Documents
{
    using System.Drawing;

    using Serialization;

    /// <summary>
    /// Represents the base for text models.
    /// </summary>
    public abstract class TextModelBase : FieldBindableBase, IXmlSerializable
    {
        /// <summary>
        /// NaN means no font size has been set. The value is written only when it is not NaN, so an
        /// unset size survives a save and load as NaN.
        /// </summary>
        private float fontSize = float.NaN;
        private string fontFamily;
        private bool isBold;
        private bool isItalic;
        private bool isUnderline;
        /// <summary>
        /// Null means no colour has been set. Only a colour that has a value is written.
        /// </summary>
        private Color? textColor;

        /// <summary>
        /// When overridden in a derived class, gets the element name.
        /// </summary>
        public abstract string ElementName { get; }

        /// <summary>
        /// Gets or sets the font size in a text segment during a text is rendered or measured.
        /// </summary>
        public float FontSize
        {
            get => this.fontSize;
            set => this.SetProperty(ref this.fontSize, value, this.OnFontSizeChanged, "FontSize");
        }

        /// <summary>
        /// Gets or sets the font family in a text segment during a text is rendered or measured.
        /// </summary>
        public string FontFamily
        {
            get => this.fontFamily;
            set => this.SetProperty(ref this.fontFamily, value, this.OnFontFamilyChanged, "FontFamily");
        }

        /// <summary>
        /// Gets or sets a value that indicates whether the font is bold.
        /// </summary>
        public bool IsBold
        {
            get => this.isBold;
            set => this.SetProperty(ref this.isBold, value, this.OnIsBoldChanged, "IsBold");
        }

        /// <summary>
        /// Gets or sets a value that indicates whether the font is italic.
        /// </summary>
        public bool IsItalic
        {
            get => this.isItalic;
            set => this.SetProperty(ref this.isItalic, value, this.OnIsItalicChanged, "IsItalic");
        }

        /// <summary>
        /// Gets or sets a value that indicates whether the font is underlined.
        /// </summary>
        public bool IsUnderline
        {
            get => this.isUnderline;
            set => this.SetProperty(ref this.isUnderline, value, this.OnIsUnderlineChanged, "IsUnderline");
        }

        /// <summary>
        /// Gets or sets the color to use when rendering the text in a text segment.
        /// </summary>
        public Color? TextColor
        {
            get => this.textColor;
            set => this.SetProperty(ref this.textColor, value, this.OnTextColorChanged, "TextColor");
        }

        /// <summary>
        /// Invoked whenever the <see cref="FontFamily"/> property is changed.
        /// </summary>
        /// <param name="oldFontFamily">The old value assigned to the <see cref="FontFamily"/> property.</param>
        /// <param name="newFontFamily">The new value assigned to the <see cref="FontFamily"/> property.</param>
        protected virtual void OnFontFamilyChanged(string oldFontFamily, string newFontFamily)
        {
        }

        /// <summary>
        /// Invoked whenever the <see cref="FontSize"/> property is changed.
        /// </summary>
        /// <param name="oldFontSize">The old value assigned to the <see cref="FontSize"/> property.</param>
        /// <param name="newFontSize">The new value assigned to the <see cref="FontSize"/> property.</param>
        protected virtual void OnFontSizeChanged(float oldFontSize, float newFontSize)
        {
        }

        /// <summary>
        /// Invoked when the <see cref="TextColor"/> property is changed.
        /// </summary>
        /// <param name="oldTextColor">The old value assigned to the <see cref="TextColor"/> property.</param>
        /// <param name="newTextColor">The new value assigned to the <see cref="TextColor"/> property.</param>
        protected virtual void OnTextColorChanged(Color? oldTextColor, Color? newTextColor)
        {
        }

        /// <summary>
        /// Invoked when the <see cref="IsBold"/> property is changed.
        /// </summary>
        /// <param name="old">The old value assigned to the <see cref="IsBold"/> property.</param>
        /// <param name="value">The new value assigned to the <see cref="IsBold"/> property.</param>
        protected virtual void OnIsBoldChanged(bool old, bool value)
        {
        }

        /// <summary>
        /// Invoked when the <see cref="IsItalic"/> property is changed.
        /// </summary>
        /// <param name="old">The old value assigned to the <see cref="IsItalic"/> property.</param>
        /// <param name="value">The new value assigned to the <see cref="IsItalic"/> property.</param>
        protected virtual void OnIsItalicChanged(bool old, bool value)
        {
        }

        /// <summary>
        /// Invoked when the <see cref="IsUnderline"/> property is changed.
        /// </summary>
        /// <param name="old">The old value assigned to the <see cref="IsUnderline"/> property.</param>
        /// <param name="value">The new value assigned to the <see cref="IsUnderline"/> property.</param>
        protected virtual void OnIsUnderlineChanged(bool old, bool value)
        {
        }

        /// <inheritdoc />
        public virtual void Serialize(XmlSerializationInfo info)
        {
            // Each property is written only when it differs from its default or is bound to a saved
            // field. On load, an absent property keeps the field default: null colour, null family,
            // NaN size, or false for the flags.
            this.SerializeProperty("TextColor", info, this.TextColor.HasValue, () => this.TextColor.Value);
            this.SerializeProperty("FontFamily", info, !string.IsNullOrEmpty(this.FontFamily), () => this.FontFamily);
            this.SerializeProperty("FontSize", info, !float.IsNaN(this.FontSize), () => this.FontSize);
            // Unbound style flags are written only when true, so a false flag is simply absent from
            // the XML.
            this.SerializeProperty("IsBold", info, this.IsBold, () => this.IsBold);
            this.SerializeProperty("IsItalic", info, this.IsItalic, () => this.IsItalic);
            this.SerializeProperty("IsUnderline", info, this.IsUnderline, () => this.IsUnderline);
        }

        /// <inheritdoc />
        public virtual void Deserialize(XmlSerializationInfo info)
        {
            // The read order matches the write order in Serialize. Each setter goes through
            // SetProperty, so loading raises change notifications.
            this.DeserializeProperty("TextColor", info, name => this.TextColor = info.ReadColorProperty(name));
            this.DeserializeProperty("FontFamily", info, name => this.FontFamily = info.ReadStringProperty(name));
            this.DeserializeProperty("FontSize", info, name => this.FontSize = info.ReadFloatProperty(name));
            this.DeserializeProperty("IsBold", info, name => this.IsBold = info.ReadBoolProperty(name));
            this.DeserializeProperty("IsItalic", info, name => this.IsItalic = info.ReadBoolProperty(name));
            this.DeserializeProperty("IsUnderline", info, name => this.IsUnderline = info.ReadBoolProperty(name));
        }
    }
}
