namespace TalbeRia.Core.Diagrams.Items
{
    using System.Drawing;
    using TalbeRia.Core.Diagrams.Base;
    using TalbeRia.Core.Diagrams.Serialization;

    /// <summary>
    /// Symbol (footprint, mount pads) diagram item.
    /// </summary>
    public abstract class SymbolDiagramItem :
        DiagramItemAdapter,
        ISymbolDiagramItem
    {
        /// <summary>
        /// The SVG symbol.
        /// </summary>
        protected ISymbol _svgContent;

        /// <summary>
        /// Initializes a new instance of the <see cref="SymbolDiagramItem"/> class.
        /// </summary>
        public SymbolDiagramItem()
        {
        }

        #region ITacSerializable Members

        /// <summary>
        /// Gets the name of XML element used during serialization.
        /// </summary>
        public override string ElementName
        {
            get { return StringConstants.ElementName; }
        }

        #endregion

        #region ISymbolDiagramItem Members

        /// <summary>
        /// Gets or sets the <see cref="ISymbol"/> that is going to be drawn inside this item.
        /// </summary>
        public ISymbol SvgSymbol
        {
            get { return _svgContent; }
            set { SetProperty(ref _svgContent, value, OnSvgSymbolChanged, StringConstants.SvgSymbol); }
        }

        /// <summary>
        /// <para>Gets or sets the symbol's foreground color. (Optional.)</para>
        /// <para>If <see cref="ForegroundColor"/> is not specified it uses its styles <see cref="IDiagramItemStyle.ItemForegroundColor"/> color.</para>
        /// </summary>
        public Color? ForegroundColor
        {
            get { return _foregroundColor; }
            set { SetProperty(ref _foregroundColor, value, OnForegroundColorChanged, StringConstants.ForegroundColor); }
        }

        #endregion

        /// <summary>
        /// Serializes this instance to the specified <paramref name="info"/>.
        /// </summary>
        /// <param name="info">The serialization info.</param>
        public override void Serialize(XmlSerializationInfo info)
        {
            base.Serialize(info);

            // A bound field takes precedence over the stored symbol, so a field-bound item saves
            // the field text rather than a symbol.
            if (_registeredFieldExpressions.TryGetValue(StringConstants.SvgSymbol, out var binding))
            {
                info.AddContent(binding.ToString());
            }
            else
            {
                info.AddContent(_svgContent);
            }

            // The color is written only when set; an unset color is left out so the style color
            // applies on load.
            SerializeProperty(StringConstants.ForegroundColor, info, ForegroundColor.HasValue, () => ForegroundColor.Value);
        }

        /// <summary>
        /// Deserializes from the specified <paramref name="info" />.
        /// </summary>
        /// <param name="info">The deserialization info.</param>
        public override void Deserialize(XmlSerializationInfo info)
        {
            base.Deserialize(info);

            var content = info.GetContent();
            // Content that parses as a field binds the symbol to that field; anything else is read
            // as a literal symbol.
            if (Fields.Field.IsField(content))
            {
                var field = Fields.Field.Parse(content);
                BindPropertyToField(StringConstants.SvgSymbol, field);
            }
            else
            {
                // Going through the property setter raises OnSvgSymbolChanged for the loaded
                // symbol.
                SvgSymbol = info.GetSymbol();
            }

            // Read only if present, so a file without a color leaves ForegroundColor null and the
            // style color is used.
            DeserializeProperty(StringConstants.ForegroundColor, info, name => ForegroundColor = info.ReadColorProperty(name));
        }

        /// <summary>
        /// Called when <see cref="SvgSymbol"/> has changed.
        /// </summary>
        /// <param name="oldSymbol">The old <see cref="ISymbol"/>.</param>
        /// <param name="newSymbol">The new <see cref="ISymbol"/>.</param>
        protected virtual void OnSvgSymbolChanged(ISymbol oldSymbol, ISymbol newSymbol)
        {
        }

        /// <summary>
        /// Called when <see cref="ForegroundColor"/> has changed.
        /// </summary>
        /// <param name="oldColor">The old <see cref="Color"/>.</param>
        /// <param name="newColor">The new <see cref="Color"/>.</param>
        protected virtual void OnForegroundColorChanged(Color? oldColor, Color? newColor)
        {
        }

        /// <summary>
        /// Null means no item-specific color; the style's ItemForegroundColor is used instead.
        /// </summary>
        Color? _foregroundColor;
    }
}
