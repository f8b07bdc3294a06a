/*
 * Abstract base for scalable diagram items that show styled text: font, style flags, colour,
 * border, alignment, width, line spacing and duplicate count are change-notifying properties, and
 * most of them hand old and new values to an overridable hook that is empty here. Serialize writes
 * to XML mostly values that differ from their defaults, and the two Deserialize overloads read
 * that XML or a TacSerializationInfo record with its own property names. Text can be bound to a
 * DataView. The view's query is what gets saved; the view is rebuilt from it when the item
 * attaches to a graph or when the source data changes, and the view's first value becomes Text.
 * When the source is available, a PrintDataSourceHandler is built from the view and the stored
 * next-record settings. That handler then receives the item's diagram messages and later
 * next-record number and page-size changes.
 */
namespace TalbeRia.Core.Diagrams.Items
{
    using System.Drawing;
    using System.Linq;
    using TalbeRia.Core.Diagrams.Base;
    using TalbeRia.Core.Diagrams.Commands;
    using TalbeRia.Core.Diagrams.Data;
    using TalbeRia.Core.Diagrams.Fields;
    using TalbeRia.Core.Diagrams.Messaging;
    using TalbeRia.Core.Diagrams.Properties;
    using TalbeRia.Core.Diagrams.Serialization;
    using TalbeRia.Core.Diagrams.Services;

    /// <summary>
    /// An abstract class representing a scalable diagram item with text.
    /// </summary>
    public abstract class ScalableTextDiagramItem : DiagramItemAdapter, IScalableTextDiagramItem, INextRecordTarget
    {
        protected const string DefaultFontFamily = "Arial";
        protected const float DefaultLineSpacing = 1f;
        /// <summary>
        /// NaN means no explicit spacing. In that case the LineSpacing getter falls back to
        /// CalculateLineSpacing, and Serialize leaves LineSpacing out, so a computed value is never
        /// persisted.
        /// </summary>
        protected float _lineSpacing = float.NaN;
        /// <summary>
        /// NaN means no explicit width, and Serialize skips TextWidth while it stays NaN.
        /// </summary>
        private float _textWidth = float.NaN;
        /// <summary>
        /// At zero both BorderThickness and BorderColor stay out of the XML, because BorderColor is
        /// only written when the thickness is above zero.
        /// </summary>
        private float _borderThickness = 0;
        private string _text;
        private string _fontFamily = DefaultFontFamily;
        private bool _isBold;
        private bool _isItalic;
        private bool _isUnderline;
        private bool _isStriketrought;
        /// <summary>
        /// Defaults to true, so Serialize writes IsTextHorizontal only when it is false.
        /// </summary>
        private bool _isTextHorizontal = true;
        /// <summary>
        /// Changed only from the TextColor setter, through the private IsInverted setter.
        /// </summary>
        private bool _isInverted;
        private bool _keepTextAspectRatio;
        private Color _textColor = Color.Black;
        private TextAlignment _textAlignment;
        private Color? _borderColor;
        /// <summary>
        /// The bound view whose first value becomes Text. Assign it through DataSource so that
        /// registration and event subscriptions follow the change.
        /// </summary>
        private DataView _dataSource;
        /// <summary>
        /// Created in SetupDataSourceHandler only while the source is available. It is cleared when
        /// the data source is replaced or the item is detached, so every use of it is
        /// null-conditional.
        /// </summary>
        private PrintDataSourceHandler _dataSourceHandler;
        /// <summary>
        /// Query of the current view. It outlives the view itself so the view can be rebuilt on
        /// attach, after the source data changes, and after deserialization.
        /// </summary>
        private DataView.DataViewQuery _query;
        /// <summary>
        /// The next-record settings live here even when no handler exists, so a handler created
        /// later starts with the current values.
        /// </summary>
        private int _nextRecordNo;
        private bool _nextRecordEnable;
        private int _nextRecordPageSize;
        /// <summary>
        /// Zero means no duplicate count was set; the setter caps it at 99.
        /// </summary>
        private int _textDuplicateCount = 0;

        /// <summary>
        /// Gets the name of the diagram element.
        /// </summary>
        public override string ElementName => "scalableText";

        /// <summary>
        /// Gets or sets the font family.
        /// </summary>
        [ExposedProperty]
        public string FontFamily
        {
            get => _fontFamily;
            set
            {
                this.SetProperty(ref _fontFamily, value, OnFontFamilyChanged, nameof(FontFamily));
                // Bindings are told to re-read LineSpacing as well, since with no explicit spacing
                // its value comes from the abstract CalculateLineSpacing and so may change with
                // the font.
                this.NotifyPropertyChanged(nameof(LineSpacing));
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the font is bold.
        /// </summary>
        [ExposedProperty]
        public bool IsBold
        {
            get => _isBold;
            set
            {
                this.SetProperty(ref _isBold, value, OnIsBoldChanged, nameof(IsBold));
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the font is italic.
        /// </summary>
        [ExposedProperty]
        public bool IsItalic
        {
            get => _isItalic;
            set
            {
                this.SetProperty(ref _isItalic, value, OnIsItalicChanged, nameof(IsItalic));
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the text is underlined.
        /// </summary>
        [ExposedProperty]
        public bool IsUnderline
        {
            get => _isUnderline;
            set
            {
                this.SetProperty(ref _isUnderline, value, OnIsUnderlineChanged, nameof(IsUnderline));
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the text is strikethrough.
        /// </summary>
        [ExposedProperty]
        public bool IsStriketrough
        {
            get => _isStriketrought;
            set
            {
                this.SetProperty(ref _isStriketrought, value, OnIsStriketroughChanged, nameof(IsStriketrough));
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the text is displayed horizontally.
        /// </summary>
        [ExposedProperty]
        public bool IsTextHorizontal
        {
            get => _isTextHorizontal;
            set
            {
                this.SetProperty(ref _isTextHorizontal, value, OnIsTextHorizontalChanged, nameof(IsTextHorizontal));
            }
        }

        /// <summary>
        /// Gets a value indicating whether the text is inverted.
        /// </summary>
        [ExposedProperty]
        public bool IsInverted
        {
            get => _isInverted;

            // Private, so the only writer in this class is the TextColor setter.
            private set
            {
                this.SetProperty(ref _isInverted, value, nameof(IsInverted));
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether to keep the text aspect ratio.
        /// </summary>
        [ExposedProperty]
        public bool KeepTextAspectRatio
        {
            get => _keepTextAspectRatio;
            set
            {
                this.SetProperty(ref _keepTextAspectRatio, value, OnKeepTextAspectRatioChanged, nameof(KeepTextAspectRatio));
            }
        }

        /// <summary>
        /// Gets or sets the text colour.
        /// </summary>
        [ExposedProperty]
        public Color TextColor
        {
            get => _textColor;
            set
            {
                // Graph is read null-conditionally, so this setter also works before the item is
                // attached to a graph.
                var supplyBackgroundColour = this.Graph?.GetField(CommonFields.SupplyBackgroundField);
                // The text counts as inverted when its colour equals the supply background field's
                // value, or white when there is no graph or field. For example, with no graph,
                // setting White makes IsInverted true and setting Black makes it false. This runs
                // before the colour is stored, so the IsInverted notification comes first.
                this.IsInverted = new ColorComparer().Equals(value, (Color)(supplyBackgroundColour?.Value ?? Color.White));
                this.SetProperty(ref _textColor, value, OnTextColorChanged, nameof(TextColor));
            }
        }

        /// <summary>
        /// Gets or sets the border colour.
        /// </summary>
        [ExposedProperty]
        public Color? BorderColor
        {
            get => _borderColor;
            set
            {
                this.SetProperty(ref _borderColor, value, OnBorderColorChanged, nameof(BorderColor));
            }
        }

        /// <summary>
        /// Gets or sets the border thickness.
        /// </summary>
        [ExposedProperty]
        public float BorderThickness
        {
            get => _borderThickness;
            set
            {
                this.SetProperty(ref _borderThickness, value, OnBorderThicknessChanged, nameof(BorderThickness));
            }
        }

        /// <summary>
        /// Gets or sets the text content.
        /// </summary>
        public string Text
        {
            get => _text;
            set
            {
                // Text has no change hook; duplicate-count handling, data-source binding and the
                // print handler preview callback all write through this setter.
                this.SetProperty(ref _text, value, nameof(Text));
            }
        }

        /// <summary>
        /// Gets or sets the value of explicit width of the text 
        /// before the wrapping is being applied 
        /// (only in this diagram item).
        /// </summary>
        public float TextWidth
        {
            get => _textWidth;
            set
            {
                this.SetProperty(ref _textWidth, value, OnTextWidthChanged, nameof(TextWidth));
            }
        }

        /// <summary>
        /// Gets or sets the line spacing.
        /// </summary>
        /// <remarks>The value always must be 1 or greater.</remarks>
        [ExposedProperty]
        public float LineSpacing
        {
            // While _lineSpacing is NaN the value is recomputed on every read. Assigning NaN
            // returns the item to computed spacing.
            get => float.IsNaN(this._lineSpacing) ? this.CalculateLineSpacing() : this._lineSpacing;
            set
            {
                this.SetProperty(ref _lineSpacing, value, this.OnLineSpacingChanged, nameof(LineSpacing));
            }
        }

        /// <summary>
        /// Gets or sets the number of copies of text to print in the same item.
        /// </summary>
        [ExposedProperty]
        public int TextDuplicateCount
        {
            get => _textDuplicateCount;
            set
            {
                // Values above 99 become 99, so 150 is stored as 99. Negative values pass
                // unchanged and act like 0 or 1 in OnTextDuplicateCountChanged, because its loop
                // does not run for them.
                if (value > 99)
                {
                    value = 99;
                }

                this.SetProperty(ref _textDuplicateCount, value, OnTextDuplicateCountChanged, nameof(TextDuplicateCount));
            }
        }

        /// <summary>
        /// Gets or sets the text alignment.
        /// </summary>
        [ExposedProperty]
        public TextAlignment TextAlignment
        {
            get => _textAlignment;
            set
            {
                this.SetProperty(ref _textAlignment, value, OnTextAlignmentChanged, nameof(TextAlignment));
            }
        }

        /// <summary>
        /// Gets the data source.
        /// </summary>
        public DataView DataSource
        {
            get => _dataSource;
            private set
            {
                this.SetProperty(ref _dataSource, value, OnDataSourceChanged, nameof(DataSource));
            }
        }

        /// <inheritdoc/>
        public bool IsNextRecordEnable
        {
            get => _nextRecordEnable;
            set
            {
                // The flag reaches a PrintDataSourceHandler only through its constructor in
                // SetupDataSourceHandler, so here the graph is only asked to refresh its
                // next-record handling.
                _nextRecordEnable = value;
                RedirectUpateRequsetToPrinter();
            }
        }

        /// <inheritdoc/>
        public int NextRecordNo
        {
            get => _nextRecordNo;
            set
            {
                _nextRecordNo = value;
                // Forwarded to the existing handler. With no handler, the value is kept and passed
                // in when one is created.
                this._dataSourceHandler?.SetNextRecorNo(_nextRecordNo);
            }
        }

        /// <inheritdoc/>
        public int NextRecordPageSize
        {
            get => _nextRecordPageSize;
            set
            {
                _nextRecordPageSize = value;
                this._dataSourceHandler?.SetNextRecordPageSize(_nextRecordPageSize);
            }
        }

        /// <inheritdoc />
        public override void Serialize(XmlSerializationInfo info)
        {
            // Base properties are written first, then this item's text settings.
            base.Serialize(info);

            // Text is written only when no data source is bound, because bound text is reloaded
            // from the view after loading.
            this.SerializeProperty<string>(nameof(Text), info, DataSource == null, () => Text);
            this.SerializeProperty<Color>(nameof(TextColor), info, true, () => TextColor);
            // A null or empty family is left out.
            this.SerializeProperty<string>(nameof(FontFamily), info, !string.IsNullOrEmpty(FontFamily), () => FontFamily);
            // Alignment is saved by enum name and only when it differs from Left.
            this.SerializeProperty<string>(nameof(TextAlignment), info, TextAlignment != TextAlignment.Left, () => TextAlignment.ToString());
            this.SerializeProperty<bool>(nameof(IsBold), info, IsBold, () => IsBold);
            this.SerializeProperty<bool>(nameof(IsItalic), info, IsItalic, () => IsItalic);
            this.SerializeProperty<bool>(nameof(IsUnderline), info, IsUnderline, () => IsUnderline);
            this.SerializeProperty<bool>(nameof(IsStriketrough), info, IsStriketrough, () => IsStriketrough);
            this.SerializeProperty<bool>(nameof(IsTextHorizontal), info, !IsTextHorizontal, () => IsTextHorizontal);
            this.SerializeProperty<bool>(nameof(KeepTextAspectRatio), info, KeepTextAspectRatio, () => KeepTextAspectRatio);
            this.SerializeProperty<float>(nameof(TextWidth), info, !float.IsNaN(TextWidth), () => TextWidth);
            // The condition checks the field, not the property, so computed spacing is not saved.
            // When it is written, the property returns that same field value.
            this.SerializeProperty<float>(nameof(LineSpacing), info, !float.IsNaN(this._lineSpacing), () => LineSpacing);
            // The colour is kept only when it has a value and thickness is above zero. For
            // example, red with thickness 0 is dropped and BorderColor stays null after reloading.
            this.SerializeProperty<Color>(nameof(BorderColor), info, BorderColor.HasValue && BorderThickness > 0, () => BorderColor.Value);
            this.SerializeProperty<float>(nameof(BorderThickness), info, BorderThickness != 0, () => BorderThickness);
            this.SerializeProperty<int>(nameof(TextDuplicateCount), info, TextDuplicateCount != 0, () => TextDuplicateCount);

            // Serialize next record option
            this.SerializeProperty<int>(nameof(NextRecordPageSize), info, NextRecordPageSize != 0, () => NextRecordPageSize);
            // Next-record values equal to false or zero are omitted, matching the defaults a new
            // item starts with.
            this.SerializeProperty(nameof(IsNextRecordEnable), info, IsNextRecordEnable, () => IsNextRecordEnable);
            this.SerializeProperty(nameof(NextRecordNo), info, NextRecordNo != 0, () => NextRecordNo);

            // Only the query is stored, not the view. OnAttachedToGraph rebuilds the view from it
            // after loading.
            if (DataSource != null)
            {
                info.AddProperty(nameof(DataSource), _query);
            }
        }

        /// <inheritdoc/>
        public override void Deserialize(XmlSerializationInfo info)
        {
            // Base properties are restored before this item's own.
            base.Deserialize(info);

            // The duplicate count is read before the text: the saved text already holds its
            // copies, and setting the count after it would add more.
            this.DeserializeProperty(nameof(TextDuplicateCount), info, name => this.TextDuplicateCount = info.ReadIntProperty(name));
            // Each DeserializeProperty call runs its setter only for a name that is present, so
            // missing values keep their current or default state.
            this.DeserializeProperty(nameof(Text), info, name => this.Text = info.ReadStringProperty(name));
            this.DeserializeProperty(nameof(TextColor), info, name => this.TextColor = info.ReadColorProperty(name));
            this.DeserializeProperty(nameof(FontFamily), info, name => this.FontFamily = info.ReadStringProperty(name));
            this.DeserializeProperty(nameof(TextAlignment), info, name => this.TextAlignment = (TextAlignment)info.ReadEnumProperty(typeof(TextAlignment), name));
            this.DeserializeProperty(nameof(IsBold), info, name => this.IsBold = info.ReadBoolProperty(name));
            this.DeserializeProperty(nameof(IsItalic), info, name => this.IsItalic = info.ReadBoolProperty(name));
            this.DeserializeProperty(nameof(IsUnderline), info, name => this.IsUnderline = info.ReadBoolProperty(name));
            this.DeserializeProperty(nameof(IsStriketrough), info, name => this.IsStriketrough = info.ReadBoolProperty(name));
            this.DeserializeProperty(nameof(IsTextHorizontal), info, name => this.IsTextHorizontal = info.ReadBoolProperty(name));
            this.DeserializeProperty(nameof(KeepTextAspectRatio), info, name => this.KeepTextAspectRatio = info.ReadBoolProperty(name));
            this.DeserializeProperty(nameof(TextWidth), info, name => this.TextWidth = info.ReadFloatProperty(name));
            // A stored value becomes explicit spacing; if absent, _lineSpacing stays NaN and
            // spacing is computed.
            this.DeserializeProperty(nameof(LineSpacing), info, name => this.LineSpacing = info.ReadFloatProperty(name));
            this.DeserializeProperty(nameof(BorderColor), info, name => this.BorderColor = info.ReadColorProperty(name));
            this.DeserializeProperty(nameof(BorderThickness), info, name => this.BorderThickness = info.ReadFloatProperty(name));

            // Deserialize next record optin
            this.DeserializeProperty(nameof(IsNextRecordEnable), info, name => this.IsNextRecordEnable = info.ReadBoolProperty(name));
            this.DeserializeProperty(nameof(NextRecordNo), info, name => this.NextRecordNo = info.ReadIntProperty(name));
            this.DeserializeProperty(nameof(NextRecordPageSize), info, name => this.NextRecordPageSize = info.ReadIntProperty(name));

            if (info.ContainsSubitemProperty(nameof(DataSource)))
            {
                // DataSource stays null here; the query waits in _query until OnAttachedToGraph
                // creates the view. The factory gives the reader a new empty DataViewQuery
                // instance.
                this._query = info.ReadSubitemProperty<DataView.DataViewQuery>(nameof(DataSource), new SimpleItemFactory<DataView.DataViewQuery>(key => new DataView.DataViewQuery()));
            }
        }

        /// <inheritdoc />
        public override void Deserialize(TacSerializationInfo info)
        {
            // This overload uses the record's own names, such as "Color", "Weight" and "Posture",
            // rather than this class's property names.
            base.Deserialize(info);

            // Text and the "Color" value are read without a ContainsProperty check, unlike the
            // guarded values further down.
            this.Text = info.ReadStringProperty("Text");
            this.TextColor = info.ReadColorProperty("Color");
            this.FontFamily = info.ReadStringProperty(nameof(FontFamily));

            if (info.ContainsProperty(nameof(TextAlignment)))
            {
                this.TextAlignment = (TextAlignment)info.ReadEnumProperty(typeof(TextAlignment), nameof(TextAlignment));
            }

            // Bold only for a Weight of exactly 700, so 600 or a missing Weight gives false. These
            // three flags are reset to false whenever their property is absent, rather than
            // keeping their current value.
            this.IsBold = info.ContainsProperty("Weight") && info.ReadIntProperty("Weight") == 700;
            // String == is ordinal and case-sensitive, so only the exact "Italic" sets italic.
            this.IsItalic = info.ContainsProperty("Posture") && info.ReadStringProperty("Posture") == "Italic";
            // Only the exact string "true" turns underline on; "True" leaves it off.
            this.IsUnderline = info.ContainsProperty("Underline") && info.ReadStringProperty("Underline") == "true";

            if (info.ContainsProperty(nameof(TextWidth)))
            {
                this.TextWidth = info.ReadFloatProperty(nameof(TextWidth));
            }

            if (info.ContainsProperty("BorderColor"))
            {
                this.BorderColor = info.ReadColorProperty("BorderColor");
            }

            if (info.ContainsProperty("BorderThickness"))
            {
                // Thickness is read as an integer in this format and widened to float.
                this.BorderThickness = info.ReadIntProperty("BorderThickness");
            }

            if (info.ContainsProperty(nameof(LineSpacing)))
            {
                this.LineSpacing = info.ReadFloatProperty(nameof(LineSpacing));
            }

            if (info.ContainsProperty(nameof(TextDuplicateCount)))
            {
                // The count is applied after Text, so OnTextDuplicateCountChanged multiplies the
                // loaded text. On a new item with count 0, Text "A" with count 3 becomes
                // "A\r\nA\r\nA".
                this.TextDuplicateCount = info.ReadIntProperty(nameof(TextDuplicateCount));
            }
        }

        /// <summary>
        /// Inverts the colours of the text.
        /// </summary>
        /// <param name="aggregator">The currently used command aggregator to register a command in.</param>
        /// <inheritdoc />
        public void InvertColors(ICommandAggregator aggregator)
        {
            // Graph is dereferenced directly here, so the item must be attached before this is
            // called.
            var supplyBackgroundColour = this.Graph.GetField(CommonFields.SupplyBackgroundField);
            var ribbonBackgroundColour = this.Graph.GetField(CommonFields.RibbonField);

            // The default target is the ribbon field object itself, or plain Black when that field
            // is missing.
            var comand = ribbonBackgroundColour ?? (object)Color.Black;
            // A null field, or a null field Value, falls back to Black as the colour to compare
            // with.
            var currentColor = (Color?)ribbonBackgroundColour?.Value ?? Color.Black;

            // Text that already shows the ribbon colour switches to the supply background field,
            // or White. For example, with no ribbon field, black text goes to the supply field or
            // White, and red text goes to Black.
            if (new ColorComparer().Equals(currentColor, this.TextColor))
            {
                comand = supplyBackgroundColour ?? (object)Color.White;
            }

            // The change is registered with the aggregator as an undoable command instead of being
            // written to TextColor directly.
            aggregator.Add(this.CreateChangeTextColorCommand(comand));
        }

        /// <inheritdoc/>
        public void ChangeDataSource(DataView newSource)
        {
            if (this._dataSource != null)
            {
                // A source with the same Source and the same Query (compared with ==) as the
                // current one leaves the item untouched. newSource is dereferenced here, so it
                // must be non-null whenever a source is already bound.
                if (newSource.Source == this._dataSource?.Source && newSource.Query == this._dataSource?.Query)
                {
                    return;
                }
            }

            // Going through the DataSource setter lets OnDataSourceChanged unsubscribe the old
            // view and subscribe the new one.
            this.DataSource = newSource;
        }

        /// <summary>
        /// Converts the current item to a paragraph item.
        /// </summary>
        /// <returns>
        /// A paragraph item based on the current instance or null if conversion is not possible.
        /// </returns>
        public abstract IParagraphDiagramItem ConvertToParagraph();

        /// <summary>
        /// Called when attached to graph.
        /// </summary>
        protected override void OnAttachedToGraph(IGraphController controller)
        {
            base.OnAttachedToGraph(controller);

            // _query is set by deserialization or by an earlier binding; without it the item stays
            // unbound.
            if (this._query != null)
            {
                this.DataSource = this._query.CreateDataView(controller);
            }
        }

        /// <summary>
        /// Called when dettached from graph.
        /// </summary>
        protected override void OnDettachedFromGraph(IGraphController controller)
        {
            base.OnDettachedFromGraph(controller);

            // Cleanup uses the fields directly instead of the DataSource setter, so _query
            // survives and a later attach can rebuild the view.
            if (this._query != null)
            {
                this._dataSource.Unregister();
                this._dataSource.Source.IsAvailableChanged -= this.OnDataSourceIsAvailableChanged;
                this._dataSource.Source.DataChanged -= this.OnDataSourceDataChanged;
                this._dataSource = null;
                this._dataSourceHandler = null;
            }
        }

        /// <summary>
        /// Supplies the spacing used whenever no explicit LineSpacing has been set.
        /// </summary>
        protected abstract float CalculateLineSpacing();

        /// <summary>
        /// Empty hook. Subclasses override these to react to a change, getting the old and new
        /// values.
        /// </summary>
        protected virtual void OnTextAlignmentChanged(TextAlignment oldTextAlignment, TextAlignment newTextAlignment)
        {
            return;
        }

        protected virtual void OnTextWidthChanged(float oldTextWidth, float newTextWidth)
        {
            return;
        }

        protected virtual void OnLineSpacingChanged(float oldLineSpacing, float newLineSpacing)
        {
            return;
        }

        /// <summary>
        /// Appends copies of the single text joined by CRLF. For example, "A" with newCount 3
        /// becomes "A\r\nA\r\nA". A newCount of 0 or 1 leaves a single copy. Each append goes
        /// through the Text setter, so a change notification is raised per copy.
        /// </summary>
        protected virtual void OnTextDuplicateCountChanged(int oldCount, int newCount)
        {
            string text = this.Text;
            if (oldCount > 1 && text != null)
            {
                // Recovers a single copy from the joined text. For "A\r\nA\r\nA" with oldCount 3,
                // length = (7 - 4) / 3 = 1, giving "A".
                int length = (text.Length - ((oldCount - 1) * 2)) / oldCount;
                // The rebuild check keeps text that no longer matches its copies. For "A\r\nB"
                // with oldCount 2, length is 1 but "A\r\nA" differs, so the whole text is kept and
                // then duplicated.
                if (length >= 0 && string.Join("\r\n", Enumerable.Repeat(text.Substring(0, length), oldCount)) == text)
                {
                    text = text.Substring(0, length);
                }
            }

            // Text is reset to the single copy before appending, so the old copies are not added
            // to again.
            this.Text = text;
            // The loop runs newCount - 1 times, so a newCount of 2 turns "A" into "A\r\nA".
            for (int i = 1; i < newCount; i++)
            {
                this.Text = this.Text + "\r\n" + text;
            }
        }

        protected virtual void OnFontFamilyChanged(string oldFontFamily, string newFontFamily)
        {
            return;
        }

        protected virtual void OnTextColorChanged(Color oldTextColor, Color newTextColor)
        {
            return;
        }

        protected virtual void OnIsBoldChanged(bool old, bool value)
        {
            return;
        }

        protected virtual void OnIsItalicChanged(bool old, bool value)
        {
            return;
        }

        protected virtual void OnIsUnderlineChanged(bool old, bool value)
        {
            return;
        }

        protected virtual void OnIsStriketroughChanged(bool old, bool value)
        {
            return;
        }

        protected virtual void OnIsTextHorizontalChanged(bool old, bool value)
        {
            return;
        }

        protected virtual void OnKeepTextAspectRatioChanged(bool old, bool value)
        {
            return;
        }

        protected virtual void OnBorderColorChanged(Color? old, Color? newValue)
        {
            return;
        }

        protected virtual void OnBorderThicknessChanged(float old, float newValue)
        {
            return;
        }

        /// <summary>
        /// Called when data source changed.
        /// </summary>
        protected virtual void OnDataSourceChanged(DataView oldSource, DataView newSource)
        {
            // The old view is unregistered and unsubscribed, and its query and handler are
            // dropped. Setting DataSource to null therefore leaves _query null and Text unchanged.
            if (oldSource != null)
            {
                oldSource.Unregister();
                oldSource.Source.IsAvailableChanged -= this.OnDataSourceIsAvailableChanged;
                oldSource.Source.DataChanged -= this.OnDataSourceDataChanged;

                this._query = null;
                this._dataSourceHandler = null;
            }

            if (newSource != null)
            {
                // The new view is registered and its query copied, so later rebuilds and
                // serialization use it.
                newSource.Register();
                this._query = newSource.Query;

                newSource.Source.IsAvailableChanged += this.OnDataSourceIsAvailableChanged;
                newSource.Source.DataChanged += this.OnDataSourceDataChanged;

                // Called at once so Text and the handler reflect the new view without waiting for
                // an availability event.
                this.OnDataSourceIsAvailableChanged();
            }
        }

        /// <inheritdoc/>
        protected override void OnMessageReceived(DiagramMessage message)
        {
            // The handler sees every message first, before the data-source removal check below.
            this._dataSourceHandler?.HandleMessage(message);

            if (message.Id == DiagramMessage.DataSourcesChangedId)
            {
                // The cast with as is dereferenced without a check, so messages with this Id must
                // carry a CollectionChangeEventArgs payload.
                var msg = message as PayloadMessage<System.ComponentModel.CollectionChangeEventArgs>;

                if (msg.Data.Action == System.ComponentModel.CollectionChangeAction.Remove
                    && this.DataSource != null
                    && msg.Data.Element.Equals(this.DataSource.Source))
                {
                    // Clearing DataSource here also clears _query in OnDataSourceChanged, so a
                    // later attach does not rebind to the removed source.
                    this.DataSource = null;
                }
            }
        }

        protected IUndoableCommand CreateChangeTextColorCommand(object parameter)
        {
            // The current TextColor is captured as the undo value and the parameter as the new
            // value. The parameter travels as object into IFieldBindingTarget.SetProperty, which
            // gets either a graph field or a plain Color from InvertColors.
            return new UndoableValueDelegateCommand<IScalableTextDiagramItem, object>(
                    CommandNames.ChangeColor,
                    this,
                    (item, value) => ((IFieldBindingTarget)item).SetProperty(() => this.TextColor, value),
                    this.GetPropertyValue(() => this.TextColor),
                    parameter);
        }

        private void OnDataSourceIsAvailableChanged()
        {
            this.SetupDataSourceHandler();
        }

        private void OnDataSourceDataChanged()
        {
            // A fresh view is built from the query only while attached. Assigning it through
            // DataSource swaps the subscriptions and refreshes Text.
            if (this._query != null && this.Graph != null)
            {
                this.DataSource = this._query.CreateDataView(this.Graph);
            }
        }

        /// <summary>
        /// Sets up the data source handler verifying any changes to the data source.
        /// </summary>
        private void SetupDataSourceHandler()
        {
            // The view's first value becomes Text, or an empty string when it yields none; this
            // runs even while the source is unavailable.
            this.Text = this._dataSource.FirstOrDefault() ?? string.Empty;

            // A handler is built only when the source reports available. It gets the preview
            // callback, the view's length and the stored next-record settings.
            if (this._dataSource.Source?.IsAvailable ?? false)
            {
                this.RedirectUpateRequsetToPrinter();
                this._dataSourceHandler = new PrintDataSourceHandler(
                    this.SetPreviewTextWithCancellation,
                    this._dataSource,
                    this._dataSource.GetLength(),
                    this._nextRecordEnable,
                    this._nextRecordNo,
                    this._nextRecordPageSize);
            }
        }

        private void RedirectUpateRequsetToPrinter()
        {
            // Without a data source or a top layer there is nothing for the graph to update, so
            // the request is dropped.
            if (this._dataSource == null || Graph.Layers.TopLayer == null)
            {
                return;
            }

            (Graph as INextRecordController).UpdateNextRecordOnAddItem(this);
        }

        /// <summary>
        /// Callback given to PrintDataSourceHandler; it writes preview text straight into Text.
        /// </summary>
        private void SetPreviewTextWithCancellation(string text) => this.Text = text;
    }
}
