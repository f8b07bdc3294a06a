namespace TalbeRia.Core.Diagrams.Items
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Drawing;
    using System.Linq;
    using Commands;
    using Data;
    using Diagrams.Data;
    using Diagrams.Services;
    using Documents;
    using Fields;
    using Messaging;
    using Properties;
    using Serialization;
    using Base;

    /// <summary>
    /// Base class for all paragraph diagram items.
    /// </summary>
    public abstract class ParagraphDiagramItem : BorderedDiagramItemAdapter, IParagraphDiagramItem, IDataSourceTarget, IInvertableDiagramItem, INextRecordTarget
    {
        private DocumentModel paragraphModel;

        private DataView dataView;

        private PrintDataSourceHandler dataHandler;

        private DataView.DataViewQuery dataViewQuery;

        private bool isTemplate = false;
        private bool isInverted = false;
        private bool showOversetIndicator = true;

        private IItemFactory<DocumentModel> documentFactory;

        private Field field;

        private int nextRecordNo;
        private bool isNextRecordEnable = false;
        private int nextRecordPageSize;
        private int textDuplicateCount;

        /// <summary>
        /// Initializes the ParagraphDiagramItem.
        /// </summary>
        public ParagraphDiagramItem()
        {
            showOversetIndicator = true;

            InitializeFactories();
        }

        #region IParagraphDiagramItem Members

        abstract protected DocumentModel CreateDocumentModel();
        abstract public IScalableTextDiagramItem ConvertToScalableText();
        abstract public void SetText(string text, bool isBold = false, bool isItalic = false, bool isUnderline = false, Color textColor = default(Color), string fontFamily = "", double fontSize = double.NaN, TextAlignment textAlignment = TextAlignment.Left);
        abstract protected string GetDocumentAsRtf();
        abstract protected void SetDocumentAsRtf(string rtfText);
        abstract protected void SetDocumentAsXaml(string xamlText);
        abstract public void UpdateTextDataDrivenNextRecord(string text);

        /// <summary>
        /// The text source for the diagram item
        /// </summary>
        public DocumentModel DocumentSource
        {
            get { return paragraphModel; }

            set
            {
                var oldValue = paragraphModel;
                if (oldValue != null)
                {
                    // Detaching the outgoing model from this item and its graph; IsTemplate is
                    // cleared here and set again below only when a new model is assigned, so a
                    // null assignment leaves the item as a non-template.
                    oldValue.Parent = null;
                    oldValue.Graph = null;
                    IsTemplate = false;

                    // Clear the field bindings of the old model.
                    System.Windows.Threading.Dispatcher.CurrentDispatcher.BeginInvoke((Action)(() =>
                    {
                        oldValue.Paragraphs.ToList().ForEach(x => x.ClearPropertyBinding(PropertyNames.Foreground, false));
                        oldValue.Paragraphs.SelectMany(x => x.Children).OfType<RunModel>().ToList().ForEach(x => x.ClearPropertyBinding(PropertyNames.Text, false));
                    }));
                }

                paragraphModel = value;
                if (paragraphModel != null)
                {
                    paragraphModel.Parent = this;
                    // The new model takes this item's current graph; OnAttachedToGraph and
                    // OnDettachedFromGraph keep it in step afterwards.
                    paragraphModel.Graph = Graph;
                    IsTemplate = true;
                }

                // Raised on every assignment, including null to null, after the fields above are
                // already updated.
                OnDocumentSourceChanged(oldValue, paragraphModel);
            }
        }

        /// <summary>
        /// Gets whether the item is bound to a data view query.
        /// </summary>
        public bool IsDataDriven
        {
            // Data-driven status follows the stored query, not the DataView, so an item still
            // counts as data-driven after detaching from the graph, when the view is dropped but
            // the query is kept.
            get { return dataViewQuery != null; }
        }

        /// <summary>
        /// Gets the DataView binding the obejct has to an external data source.
        /// </summary>
        public DataView DataSource
        {
            get { return dataView; }
            private set { SetProperty(ref dataView, value, OnDataSourceChanged, PropertyNames.DataViewQuery); }
        }

        /// <summary>
        /// Gets whether the item is inverted.
        /// </summary>
        [ExposedProperty]
        public bool IsInverted
        {
            get { return isInverted; }
            private set { SetProperty(ref isInverted, value, PropertyNames.Invert); }
        }

        [ExposedProperty]
        public int TextDuplicateCount
        {
            get { return textDuplicateCount; }
            // The change notification is raised as "TextRepeatCount", not as the property's own
            // name.
            set { SetProperty(ref textDuplicateCount, value, OnTextDuplicateCountChanged, "TextRepeatCount"); }
        }

        public bool ShowOversetIndicator
        {
            get { return showOversetIndicator; }
            set { SetProperty(ref showOversetIndicator, value, PropertyNames.OversetIndicatorVisibility); }
        }

        public bool IsTemplate
        {
            get { return isTemplate; }
            private set { SetProperty(ref isTemplate, value, PropertyNames.IsTemplate); }
        }

        #endregion

        /// <summary>
        /// Returns the name of the element associated with this object.
        /// </summary>
        public override string ElementName
        {
            get { return "paragraph"; }
        }

        public bool IsNextRecordEnable
        {
            get { return isNextRecordEnable; }
            set
            {
                isNextRecordEnable = value;
                // Setting the flag alone does nothing more when there is no data view or top
                // layer; see UpdateGraphNextRecordOnAddItem.
                UpdateGraphNextRecordOnAddItem();
            }
        }

        public int NextRecordNo
        {
            get { return nextRecordNo; }
            set
            {
                nextRecordNo = value;
                // The value is stored even when there is no handler yet; the constructor of
                // PrintDataSourceHandler receives it later in OnDataSourceChanged.
                dataHandler?.SetNextRecorNo(nextRecordNo);
            }
        }

        public int NextRecordPageSize
        {
            get { return nextRecordPageSize; }
            set
            {
                nextRecordPageSize = value;
                dataHandler?.SetNextRecordPageSize(nextRecordPageSize);
            }
        }
        #region ISerializable overrides

        /// <summary>
        /// Serializes the diagram item in XML.
        /// </summary>
        /// <param name="info"></param>
        public override void Serialize(XmlSerializationInfo info)
        {
            base.Serialize(info);

            // A template item writes its model as a sub-item; any other item writes its document
            // as RTF content.
            if (DocumentSource != null && IsTemplate)
            {
                info.AddSubitem(DocumentSource);
                info.AddProperty(PropertyNames.IsTemplate, true);
            }
            else
            {
                // Serialize the FlowDocument as a series of child text elements.
                var text = GetDocumentAsRtf();
                info.AddContent(text);
            }

            if (DataSource != null)
            {
                // Written only while a data view is set, so a query restored from XML but never
                // turned into a view is not saved again.
                info.AddProperty(PropertyNames.DataViewQuery, dataViewQuery);
            }
        }

        /// <summary>
        /// Deserializes the diagram item in XML.
        /// </summary>
        /// <param name="info"></param>
        public override void Deserialize(XmlSerializationInfo info)
        {
            base.Deserialize(info);

            // The vertical-centre flag is read only and is not written by Serialize here.
            if (info.ContainsProperty(PropertyNames.CenterVertical) && info.ReadBoolProperty(PropertyNames.CenterVertical))
            {
                CenterContentVertically();
            }

            // IsTemplate must be read before the branch below, since it decides whether the model
            // or the RTF content is loaded.
            DeserializeProperty(PropertyNames.IsTemplate, info, name => { IsTemplate = info.ReadBoolProperty(name); });

            if (IsTemplate)
            {
                // Setting DocumentSource forces IsTemplate back to true when a model is found, and
                // to false when none is.
                DocumentSource = info.GetSubitems(documentFactory).SingleOrDefault();
            }
            else
            {
                // Grab the RTF from the paragraph element and set the FlowDocument
                var text = info.GetContent();
                SetDocumentAsRtf(text);
            }

            if (info.ContainsSubitemProperty(PropertyNames.DataViewQuery))
            {
                // Only the query is restored here; the view is built from it in OnAttachedToGraph,
                // once a graph exists.
                dataViewQuery = info.ReadSubitemProperty(PropertyNames.DataViewQuery, new SimpleItemFactory<DataView.DataViewQuery>(x => new DataView.DataViewQuery()));
            }
        }

        /// <summary>
        /// Deserializes the graphic element from a directive language.
        /// </summary>
        /// <param name="info"></param>
        public override void Deserialize(TacSerializationInfo info)
        {
            base.Deserialize(info);

            if (info.ContainsProperty("Xaml"))
            {
                SetDocumentAsXaml(info.ReadStringProperty("Xaml"));
            }
            else
            {
                // Set default text for temporary.
                SetText("SAMPLE TEXT");
            }
        }

        #endregion

        #region IInvertableDiagramItem Members

        public void InvertColors(ICommandAggregator aggregator)
        {
            var bg = Graph.GetField(CommonFields.SupplyBackgroundField);

            // Replace the background or text color based on the ribbon color.
            var ribbonField = Graph.GetField(CommonFields.RibbonField);
            var comparer = new ColorComparer();

            // By default the text takes the ribbon colour, or black with no ribbon field.
            object textValue = ribbonField ?? (object)Color.Black;
            var alreadyInverted = false;

            // Text already matching the ribbon colour means the item is inverted, so the text is
            // switched to the supply background (white by default) instead.
            if (comparer.Equals((Color)(ribbonField?.Value ?? Color.Black), (Color)(GetPropertyValue(PropertyNames.Foreground) ?? Color.Black)))
            {
                textValue = bg ?? (object)Color.White;
                alreadyInverted = true;
            }

            ChangeTextColor(textValue, aggregator);

            object newbackValue = null;

            // A missing background, or one equal to the supply colour, is filled with the ribbon
            // colour; otherwise null is passed, which resets the background.
            if (!Background.HasValue || comparer.Equals((Color)(bg?.Value ?? Color.White), Background.Value))
            {
                newbackValue = (ribbonField ?? (object)Color.Black);
            }

            ChangeBackground(newbackValue, aggregator);

            // Add a command for inverting this object.
            aggregator.Add(new UndoableValueDelegateCommand<ParagraphDiagramItem, bool>("Invert Text", this,
                (par, val) => par.IsInverted = val, !alreadyInverted, alreadyInverted));
        }

        #endregion

        /// <summary>
        /// Changes the data source for the diagram item.
        /// </summary>
        /// <param name="newSource"></param>
        public void ChangeDataSource(DataView newSource)
        {
            // Skipped when no view is set, so the first assignment is always applied.
            if (dataView != null)
            {
                // Same source object and equal query mean no change, which avoids re-registering
                // and rebuilding the document.
                if (ReferenceEquals(newSource.Source, dataView?.Source) && newSource.Query == dataView?.Query)
                {
                    return;
                }
            }

            DataSource = newSource;
        }

        /// <summary>
        /// Invoked when the document source changes.
        /// </summary>
        /// <param name="oldDocumentModel"></param>
        /// <param name="newDocumentModel"></param>
        protected virtual void OnDocumentSourceChanged(DocumentModel oldDocumentModel, DocumentModel newDocumentModel)
        {
        }

        /// <summary>
        /// Invoked when the data source changes.
        /// </summary>
        /// <param name="oldSource"></param>
        /// <param name="newSource"></param>
        protected virtual void OnDataSourceChanged(DataView oldSource, DataView newSource)
        {
            if (oldSource != null)
            {
                oldSource.Unregister();

                oldSource.Source.IsAvailableChanged -= DataSourceChanged;
                oldSource.Source.DataChanged -= OnDataChanged;

                // Dropping the old binding clears the document too, so a template model is not
                // kept against a different source.
                dataViewQuery = null;
                field = null;
                dataHandler = null;
                DocumentSource = null;
            }

            if (newSource != null)
            {
                newSource.Register();

                dataViewQuery = newSource.Query;

                newSource.Source.IsAvailableChanged += DataSourceChanged;
                newSource.Source.DataChanged += OnDataChanged;

                if (newSource.Source?.IsAvailable == true)
                {
                    UpdateGraphNextRecordOnAddItem();

                    // The handler is built only while the source is available; DataSourceChanged
                    // creates it later otherwise.
                    dataHandler = new PrintDataSourceHandler(OnTextValueChanged, newSource, newSource.GetLength(), isNextRecordEnable, nextRecordNo, nextRecordPageSize);
                }

                if (IsTemplate == false)
                {
                    // The field name comes from the query ID in "N" format, 32 hex digits without
                    // hyphens, so items sharing a query share a graph field.
                    var dataFieldName = dataViewQuery.ID.ToString("N");
                    field = Graph?.GetOrCreateField(dataFieldName, f =>
                    {
                        f.ShouldSerialize = true;
                        f.Value = newSource.FirstOrDefault() ?? "1";
                    });
                    // Set again outside the create callback because GetOrCreateField may return an
                    // existing field whose value is stale.
                    field.Value = newSource.FirstOrDefault() ?? "1";

                    DocumentSource = CreateDocumentModelWithDataBoundText();
                }

                SetDocumentFromSource();

                if (newSource.Source?.IsAvailable == true)
                {
                    // Shows the record at NextRecordNo, falling back to "1" when that element is
                    // null.
                    OnTextValueChanged(dataView.ElementAtOrDefault(NextRecordNo) ?? "1");
                }
            }
        }

        private void DataSourceChanged()
        {
            if (dataView != null && dataView.Source?.IsAvailable == true)
            {
                // As in OnDataSourceChanged, this handler is made with the stored next-record
                // flag, record number and page size.
                dataHandler = new PrintDataSourceHandler(OnTextValueChanged, dataView, dataView.GetLength(), isNextRecordEnable, nextRecordNo, nextRecordPageSize);
            }
            if (field != null)
            {
                field.Value = dataView.FirstOrDefault() ?? "1";
            }
        }

        private void OnDataChanged()
        {
            if (dataViewQuery != null && Graph != null)
            {
                // Rebuilding the view from the stored query re-runs OnDataSourceChanged, which
                // rebinds the field and document.
                DataSource = dataViewQuery.CreateDataView(Graph);
            }
        }

        /// <summary>
        /// This method is called when the bound text field changes for data-driven documents.
        /// </summary>
        /// <param name="text"></param>
        private void OnTextValueChanged(string text)
        {
            if (field != null)
            {
                field.Value = text;
            }
        }

        private DocumentModel CreateDocumentModelWithDataBoundText()
        {
            var model = CreateDocumentModel();

            var paragraphModel = model.CreateParagraph();

            // A freshly created paragraph is bound to the ribbon colour unless its model already
            // gave it a foreground binding.
            if(paragraphModel.GetPropertyBinding(PropertyNames.Foreground) == null)
            {
                paragraphModel.BindPropertyToField(PropertyNames.Foreground, Graph.GetField(CommonFields.RibbonField));
            }
               
            var runModel = paragraphModel.CreateRun();
            runModel.BindPropertyToField(PropertyNames.Text, field);

            paragraphModel.AddInline(runModel);
            model.AddParagraph(paragraphModel);

            return model;
        }

        protected override void OnMessageReceived(DiagramMessage message)
        {
            dataHandler?.HandleMessage(message);

            // If the data source is removed, disconnect it.
            if (message.Id == DiagramMessage.DataSourcesChangedId)
            {
                // Only removal of this item's own source disconnects it; other collection changes
                // are ignored.
                if (message is PayloadMessage<CollectionChangeEventArgs> collectionMessage && collectionMessage.Data.Action == CollectionChangeAction.Remove)
                {
                    if (DataSource != null && collectionMessage.Data.Element.Equals(DataSource.Source))
                    {
                        DataSource = null;
                    }
                }
            }

            // After printing, the document is rebuilt, since printing pages through records
            // through the shared field.
            if (IsDataDriven && message.Id == DiagramMessage.PrintCompletedMessageId)
            {
                DocumentSource = CreateDocumentModelWithDataBoundText();
                SetDocumentFromSource();
            }
        }

        /// <summary>
        /// Sets the document to the source model.
        /// </summary>
        public void SetDocumentFromSource()
        {
            if (paragraphModel == null)
            {
                return;
            }

            // If this is not data driven, the document does not need to be shared.
            var mdl = paragraphModel;
            // A non-data-driven model is detached before the copy, so the document no longer holds
            // the shared model; a data-driven one is kept so its field bindings go on updating.
            if (!IsDataDriven)
            {
                DocumentSource = null;
            }

            SetDocumentFromModel(mdl, IsDataDriven);
        }

        /// <summary>
        /// Sets the document from an already constructed document.
        /// </summary>
        /// <param name="model"></param>
        /// <param name="keepModel"></param>
        abstract protected void SetDocumentFromModel(DocumentModel model, bool keepModel);

        /// <summary>
        /// Called when the item is attached to the diagram graph.
        /// </summary>
        protected override void OnAttachedToGraph(IGraphController controller)
        {
            base.OnAttachedToGraph(controller);

            if (paragraphModel != null)
            {
                paragraphModel.Graph = controller;
            }

            // Refresh the data view.
            if (dataViewQuery != null)
            {
                DataSource = dataViewQuery.CreateDataView(controller);
                if (field == null)
                {
                    var dataFieldName = dataViewQuery.ID.ToString("N");
                    // On reattach the field is looked up by the same ID-based name that
                    // OnDataSourceChanged created.
                    field = controller.GetField(dataFieldName);
                    field.Value = DataSource?.FirstOrDefault() ?? "1";
                }
            }

            BindPropertyToField(PropertyNames.OversetIndicatorVisibility,
                controller.GetOrCreateField(CommonFields.OversetIndicatorsField, f => { f.ShouldSerialize = false; }));
        }

        /// <summary>
        /// Called when the item is dettached from the diagram graph.
        /// </summary>
        protected override void OnDettachedFromGraph(IGraphController controller)
        {
            if (paragraphModel != null)
            {
                paragraphModel.Graph = null;
            }

            if (dataViewQuery != null)
            {
                // The view is released but dataViewQuery is kept, so attaching again can rebuild
                // it.
                dataView.Unregister();
                dataView.Source.IsAvailableChanged -= DataSourceChanged;
                dataView.Source.DataChanged -= OnDataChanged;
                dataView = null;
                field = null;
            }

            ClearPropertyBinding(PropertyNames.OversetIndicatorVisibility, true);

            base.OnDettachedFromGraph(controller);
        }

        /// <summary>
        /// Overridden in derived classes to center content vertically.
        /// </summary>
        protected virtual void CenterContentVertically()
        {
            // default does nothing.
        }

        /// <summary>
        /// Overridden in derived classes to change the text color.
        /// </summary>
        /// <param name="parameter"></param>
        /// <param name="aggregator"></param>
        protected virtual void ChangeTextColor(object parameter, ICommandAggregator aggregator)
        {
            // default does nothing.
        }

        /// <summary>
        /// Overridden in derived classes to react to a change of the duplicate count.
        /// </summary>
        /// <param name="oldCount"></param>
        /// <param name="newCount"></param>
        protected virtual void OnTextDuplicateCountChanged(int oldCount, int newCount)
        {
            // overriden in the derived class
        }

        /// <summary>
        /// Overridden in derived classes to change the background color.
        /// </summary>
        /// <param name="parameter"></param>
        /// <param name="aggregator"></param>
        protected virtual void ChangeBackground(object parameter, ICommandAggregator aggregator)
        {
            // default does nothing.
        }

        private void InitializeFactories()
        {
            documentFactory = new SimpleItemFactory<DocumentModel>(DocumentModel.XmlElementName, CreateDocumentModel);
        }

        private void UpdateGraphNextRecordOnAddItem()
        {
            // Next-record state is pushed to the graph only once a view exists and the graph has a
            // top layer.
            if (dataView == null || Graph.Layers.TopLayer == null)
            {
                return;
            }

            (Graph as INextRecordController).UpdateNextRecordOnAddItem(this);
        }
    }
}
