namespace TalbeRia.Core.Diagrams.Documents
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;
    using Base;
    using Serialization;

    /// <summary>
    /// Represents the base model for paragraphs.
    /// </summary>
    public abstract class ParagraphModel : TextModelBase
    {
        private DocumentModel document;
        private LineSpacing lineSpacing;
        /// <summary>
        /// NaN marks spacing as unset. Serialize writes SpacingBefore only when it is not NaN, so
        /// an unset value is left out of the XML and stays NaN on load.
        /// </summary>
        private float spacingBefore = float.NaN;
        private string inlineSource;
        private TextAlignment textAlignment;
        private List<IInlineModel> inlines = new List<IInlineModel>();

        /// <summary>
        /// Initializes a new instance of the <see cref="ParagraphModel"/> class.
        /// </summary>
        /// <param name="document">The parent document.</param>
        public ParagraphModel(DocumentModel document)
        {
            this.document = document;
        }

        /// <inheritdoc />
        public override string ElementName => "Paragraph";

        /// <inheritdoc />
        public override IReadOnlyCollection<ILogicalItem> Children => this.inlines;

        /// <summary>
        /// Gets the paragraph inlines.
        /// </summary>
        public IList<IInlineModel> Inlines => this.inlines;

        /// <summary>
        /// Gets the parent document.
        /// </summary>
        public DocumentModel ParentDocument => this.document;

        /// <summary>
        /// Gets or sets the <see cref="TextAlignment"/> of this paragraph.
        /// </summary>
        public TextAlignment TextAlignment
        {
            get => this.textAlignment;
            // SetProperty receives the change callback, so subclasses can react through
            // OnTextAlignmentChanged instead of overriding the setter.
            set => this.SetProperty(ref this.textAlignment, value, this.OnTextAlignmentChanged, "TextAlignment");
        }

        /// <summary>
        /// Gets or sets the line spacing.
        /// </summary>
        public LineSpacing LineSpacing
        {
            get => this.lineSpacing;
            set => this.SetProperty(ref this.lineSpacing, value, this.OnLineSpacingChanged, "LineSpacing");
        }

        /// <summary>
        /// Gets or sets the space before the paragraph, in points.
        /// </summary>
        public float SpacingBefore
        {
            get => this.spacingBefore;
            set => this.SetProperty(ref this.spacingBefore, value, this.OnSpacingBeforeChanged, "SpacingBefore");
        }

        /// <summary>
        /// Gets or sets the source of the inline element.
        /// Overrides the <see cref="ParagraphModel.Inlines"/> collection.
        /// </summary>
        public string InlineSource
        {
            get => this.inlineSource;
            // Setting this rebuilds the whole Inlines list from the markup through
            // OnInlineSourceChanged, so inlines added earlier are discarded.
            set => this.SetProperty(ref this.inlineSource, value, this.OnInlineSourceChanged, "InlineSource");
        }

        /// <summary>
        /// Adds an inline to the end of the <see cref="ParagraphModel.Inlines"/> collection.
        /// </summary>
        /// <param name="inline">The inline to be added.</param>
        public void AddInline(IInlineModel inline)
        {
            // Subscribe before adding, so edits to a run's properties are reported as an "Inlines"
            // change on this paragraph.
            inline.PropertyChanged += this.OnInlinePropertyChanged;
            this.inlines.Add(inline);
        }

        /// <summary>
        /// Removes an item from the <see cref="ParagraphModel.Inlines"/> collection.
        /// </summary>
        /// <param name="inline">The item to be removed.</param>
        /// <returns>
        /// <see langword="true"/> if <paramref name="inline"/> was successfully removed from
        /// the <see cref="ParagraphModel.Inlines"/> collection; otherwise, <see langword="false"/>.
        /// </returns>
        public bool RemoveInline(IInlineModel inline)
        {
            // Detaching is harmless when the inline was never added. The handler is removed either
            // way and Remove then returns false.
            inline.PropertyChanged -= this.OnInlinePropertyChanged;
            return this.inlines.Remove(inline);
        }

        /// <inheritdoc />
        public override void Serialize(XmlSerializationInfo info)
        {
            // The base writes the shared font and colour properties first. Deserialize reads them
            // in the same order.
            base.Serialize(info);

            // Only non-default values are written. Left alignment, null spacing, NaN spacing and
            // empty source are all omitted, and on load a missing property keeps its field
            // default.
            this.SerializeProperty("TextAlignment", info, this.TextAlignment != TextAlignment.Left, this.SerializeTextAlignment);
            this.SerializeProperty("LineSpacing", info, this.LineSpacing != null, this.SerializeLineSpacing);
            this.SerializeProperty("SpacingBefore", info, !float.IsNaN(this.SpacingBefore), this.SerializeSpacingBefore);
            // The markup and the current inlines are both saved. On load, the inlines rebuilt from
            // InlineSource are cleared, and the saved subitems are added in their place.
            this.SerializeProperty("InlineSource", info, !string.IsNullOrEmpty(this.InlineSource), this.SerializeInlineSource);
            foreach (var inline in this.inlines)
            {
                info.AddSubitem(inline);
            }
        }

        /// <inheritdoc />
        public override void Deserialize(XmlSerializationInfo info)
        {
            // Base properties are read before the paragraph's own, matching the order in
            // Serialize.
            base.Deserialize(info);

            this.DeserializeProperty("TextAlignment", info, name => this.TextAlignment = (TextAlignment)info.ReadEnumProperty(typeof(TextAlignment), name));
            this.DeserializeProperty("LineSpacing", info, name => this.LineSpacing = LineSpacing.Parse(info.ReadStringProperty(name)));
            this.DeserializeProperty("SpacingBefore", info, name => this.SpacingBefore = info.ReadFloatProperty(name));
            // Assigning InlineSource here runs OnInlineSourceChanged, which replaces the inline
            // list. Where saved subitems follow, that list is cleared, because they hold the
            // inlines; markup saved without subitems keeps the inlines built from it.
            this.DeserializeProperty("InlineSource", info, name => { this.InlineSource = info.ReadStringProperty(name); if (info.Element.HasElements) this.inlines.Clear(); });
            // ToList reads every subitem before any of them is added to the list.
            foreach (var inline in info.GetSubitems(this.CreateInlineModelFactory()).ToList())
            {
                // AddInline subscribes the change handler. Parent is set afterwards so each loaded
                // inline points back to this paragraph.
                this.AddInline(inline);
                inline.Parent = this;
            }
        }

        /// <inheritdoc />
        public abstract LineBreakModel CreateLineBreak();

        /// <inheritdoc />
        public abstract RunModel CreateRun();

        /// <inheritdoc />
        protected abstract IItemFactory<IInlineModel> CreateInlineModelFactory();

        /// <summary>
        /// Invoked whenever the <see cref="TextAlignment"/> property is changed.
        /// </summary>
        /// <param name="oldTextAlignment">The old value assigned to the <see cref="TextAlignment"/> property.</param>
        /// <param name="newTextAlignment">The new value assigned to the <see cref="TextAlignment"/> property.</param>
        protected virtual void OnTextAlignmentChanged(TextAlignment oldTextAlignment, TextAlignment newTextAlignment)
        {
        }

        /// <summary>
        /// Invoked whenever the <see cref="LineSpacing"/> property is changed.
        /// </summary>
        /// <param name="oldLineSpacing">The old value assigned to the <see cref="LineSpacing"/> property.</param>
        /// <param name="newLineSpacing">The new value assigned to the <see cref="LineSpacing"/> property.</param>
        protected virtual void OnLineSpacingChanged(LineSpacing oldLineSpacing, LineSpacing newLineSpacing)
        {
        }

        /// <summary>
        /// Invoked whenever the <see cref="SpacingBefore"/> property is changed.
        /// </summary>
        /// <param name="oldSpacing">The old value assigned to the <see cref="SpacingBefore"/> property.</param>
        /// <param name="newSpacing">The new value assigned to the <see cref="SpacingBefore"/> property.</param>
        protected virtual void OnSpacingBeforeChanged(float oldSpacing, float newSpacing)
        {
        }

        /// <summary>
        /// Invoked whenever the <see cref="InlineSource"/> property is changed.
        /// </summary>
        /// <param name="old">The old value assigned to the <see cref="InlineSource"/> property.</param>
        /// <param name="newSource">The new value assigned to the <see cref="InlineSource"/> property.</param>
        protected virtual void OnInlineSourceChanged(string old, string newSource)
        {
            // The list is replaced by a new one built from CreateRuns. ToList runs the lazy
            // iterator right away, and a null source yields an empty list.
            this.inlines = CreateRuns(newSource ?? string.Empty, this.CreateInlineModelFactory()).ToList();
        }

        private void OnInlinePropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Any property change on any inline is raised as a single "Inlines" change. The sender
            // and the property name are not passed on.
            this.NotifyPropertyChanged("Inlines");
        }

        /// <summary>
        /// Creates a sequence of <see cref="RunModel"/> instances based on a run source.
        /// </summary>
        /// <param name="runSource">The source to create runs from.</param>
        /// <param name="factory">An inline item factory.</param>
        /// <returns>
        /// A sequence of runs created from <paramref name="runSource"/>.
        /// </returns>
        public static IEnumerable<IInlineModel> CreateRuns(string runSource, IItemFactory<IInlineModel> factory)
        {
            IInlineModel runToYield;
            // The match is non-greedy and "." does not cross line breaks. So "<b>a</b>b</b>"
            // matches only "a", and a tag pair split across lines stays plain text.
            var boldRegex = new System.Text.RegularExpressions.Regex(@"<b>(.*?)</b>");

            var last = 0;
            var current = boldRegex.Match(runSource);

            // "last" is the index just past the text already emitted. The loop stops once it
            // reaches the end, so an empty source yields no runs.
            while (last < runSource.Length)
            {
                if (current.Success)
                {
                    // The plain text before the match is always emitted, even when it is empty.
                    // For example, "<b>x</b>" yields "" and then a bold "x".
                    var normalRun = (RunModel)factory.CreateItem("Run");
                    normalRun.Text = runSource.Substring(last, current.Index - last);
                    runToYield = normalRun;
                    yield return runToYield;

                    var boldRun = (RunModel)factory.CreateItem("Run");
                    // Group 1 is the text between the tags. The tags themselves never reach a run.
                    boldRun.Text = current.Groups[1].Value;
                    boldRun.IsBold = true;
                    runToYield = boldRun;
                    yield return runToYield;

                    // Skip past the closing tag. For "a<b>B</b>c", the match starts at index 1
                    // with length 8, so "last" becomes 9 and "c" is emitted next.
                    last = current.Index + current.Length;
                    current = current.NextMatch();
                }
                else
                {
                    var normalRun = (RunModel)factory.CreateItem("Run");
                    // No further bold match exists, so the rest of the source becomes one plain
                    // run and the loop ends.
                    normalRun.Text = runSource.Substring(last, runSource.Length - last);
                    runToYield = normalRun;
                    yield return runToYield;
                    break;
                }
            }
        }

        private string SerializeTextAlignment()
        {
            return this.TextAlignment.ToString();
        }

        private string SerializeLineSpacing()
        {
            return this.LineSpacing.ToString();
        }

        private float SerializeSpacingBefore()
        {
            return this.SpacingBefore;
        }

        private string SerializeInlineSource()
        {
            return this.InlineSource;
        }
    }
}
