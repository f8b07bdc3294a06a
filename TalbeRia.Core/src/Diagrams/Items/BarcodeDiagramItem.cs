/*
 * Abstract diagram item that draws a barcode whose text comes from a pluggable data source, with
 * type-specific options and validation. When Source changes, the item subscribes to it and
 * rebuilds Text and a print handler from the source's first value. When Options changes, its
 * property changes are forwarded and its property names are merged into the item's own. Setting
 * Type picks a validator by type code. XML serialization writes Type, Foreground, the source as a
 * subitem and then the options, and reads sources back through a static factory keyed by element
 * name.
 */
using TalbeRia.Core.Diagrams.Base;
using TalbeRia.Core.Diagrams.Data;
using TalbeRia.Core.Diagrams.Items.BarcodeDataSource;
using TalbeRia.Core.Diagrams.Items.BarcodeValidation;
using TalbeRia.Core.Diagrams.Messaging;
using TalbeRia.Core.Diagrams.Serialization;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Drawing;
using System.ComponentModel;

namespace TalbeRia.Core.Diagrams.Items
{
    public abstract class BarcodeDiagramItem : DiagramItemAdapter, IBarcodeDiagramItem
    {
        /// <summary>
        /// Type codes stored in Type; OnSetType uses the code as the key into
        /// BarcodeValidator.BuildInValidators, so Validate returns null for a code with no entry
        /// there.
        /// </summary>
        public const string Barcode_128 = "BC128";
        public const string Barcode_39 = "BC39";
        public const string Barcode_EAN13 = "BCEAN13";
        public const string Barcode_EAN8 = "BCEAN8";
        public const string Barcode_UPCA = "BCUPCA";
        public const string Barcode_UPCE = "BCUPCE";
        public const string Barcode_ITF14 = "BCITF14";
        public const string Barcode_GS1 = "BCGS1";
        public const string Barcode_QR = "BCQR";
        public const string Barcode_DataMatrix = "BCDM";
        public const string Barcode_PDF417 = "BCPDF417";
        public const string Barcode_AZTEC = "BCAZTEC";

        /// <summary>
        /// Shared by all instances; maps the XML element name of each data source kind to a
        /// constructor, filled once by the static constructor and used by the XML Deserialize to
        /// rebuild Source.
        /// </summary>
        private static readonly DictionaryItemFactory<IBarcodeDataSource> ms_DataSourceFactory =
            new DictionaryItemFactory<IBarcodeDataSource>();

        private Color m_Foreground = Color.Black;
        private string m_Type;
        private string m_Text;
        private IBarcodeDataSource m_Source;
        private IBarcodeOptions m_Options;
        /// <summary>
        /// Rebuilt by RefreshText whenever the source is replaced or reports a change; null while
        /// the source is null or empty, so diagram messages are not passed on then.
        /// </summary>
        private PrintDataSourceHandler m_Handler;
        /// <summary>
        /// Chosen by OnSetType from the type code; null when no validator matches.
        /// </summary>
        private BarcodeValidator m_Validator;

        public abstract bool AddChecksum { get; }

        static BarcodeDiagramItem()
        {
            // Only the four source kinds registered here can be restored from XML subitems.
            ms_DataSourceFactory.AddCreateFunction(SingleValueBarcodeDataSource.XmlElementName, () => new SingleValueBarcodeDataSource());
            ms_DataSourceFactory.AddCreateFunction(SequenceBarcodeDataSource.XmlElementName, () => new SequenceBarcodeDataSource());
            ms_DataSourceFactory.AddCreateFunction(DataViewBarcodeDataSource.XmlElementName, () => new DataViewBarcodeDataSource());
            ms_DataSourceFactory.AddCreateFunction(CollectionBarcodeDataSource.XmlElementName, () => new CollectionBarcodeDataSource());
        }

        public BarcodeDiagramItem()
        {
        }

        public override string ElementName => "barcodeDiagramItem";

        public Color Foreground
        {
            get { return m_Foreground; }
            set
            {
                this.SetProperty(ref m_Foreground, value, OnForegroundChanged);
            }
        }

        public String Text
        {
            get { return m_Text; }
            protected set
            {
                // Written by RefreshText and by the print handler's callback, not by outside
                // callers.
                this.SetProperty(ref m_Text, value, OnTextChanged);
            }
        }

        public string Type
        {
            get { return m_Type; }
            set
            {
                this.SetProperty(ref m_Type, value, OnSetType);
            }
        }

        public IBarcodeOptions Options
        {
            get { return m_Options; }
            protected set
            {
                this.SetProperty(ref m_Options, value, OnBarcodeOptionsChanged);
            }
        }

        public IBarcodeDataSource Source
        {
            get { return m_Source; }
            set
            {
                this.SetProperty(ref m_Source, value, OnSourceChanged);
            }
        }

        /// <summary>
        /// Adding the options' names here is what lets GetPropertyValue below route those names to
        /// the options object.
        /// </summary>
        protected override ISet<string> GetAvailableProperties()
        {
            var available = new HashSet<String>(base.GetAvailableProperties());

            if (m_Options != null)
            {
                available.UnionWith(m_Options.AvailableProperties);
            }
            return available;
        }

        public override object GetPropertyValue(string propertyName)
        {
            // A name listed by the options is answered by the options even if the base item also
            // knows it.
            if (m_Options != null && m_Options.AvailableProperties.Contains(propertyName))
            {
                return m_Options.GetPropertyValue(propertyName);
            }
            return base.GetPropertyValue(propertyName);
        }

        #region Serialization

        public override void Deserialize(TacSerializationInfo info)
        {
            base.Deserialize(info);

            // Deserialize common properties
            Type = info.ReadStringProperty("Type");
            var text = info.ReadStringProperty("Text");

            // This format carries only the text, so Source is always rebuilt as a single-value
            // source holding it; through OnSourceChanged that also refreshes Text and the print
            // handler.
            Source = new SingleValueBarcodeDataSource(text);
            Foreground = info.ReadColorProperty("Foreground");

            // Defer to barcode options for the remaining
            m_Options?.Deserialize(info);
        }

        public override void Deserialize(XmlSerializationInfo info)
        {
            base.Deserialize(info);

            DeserializeProperty("Type", info, name => Type = info.ReadStringProperty(name));
            DeserializeProperty("Foreground", info, name => Foreground = info.ReadColorProperty(name));

            // Only the first restored subitem becomes Source; with none, Source becomes null and
            // RefreshText drops the print handler.
            Source = info.GetSubitems(ms_DataSourceFactory).FirstOrDefault();
            m_Options?.Deserialize(info);
        }

        public override void Serialize(XmlSerializationInfo info)
        {
            base.Serialize(info);

            // Serialize generic properties
            this.SerializeProperty("Type", info, true, () => Type);
            this.SerializeProperty("Foreground", info, true, () => Foreground);

            // A null Source writes no subitem, which reads back as a null Source.
            if (Source != null)  info.AddSubitem(Source);
            m_Options?.Serialize(info);
        }

        #endregion Serialization

        #region Validation

        /// <summary>
        /// Returns null when no validator matched the current Type.
        /// </summary>
        public ValidationResult Validate(int? pageFrom, int? pageTo)
        {
            return m_Validator?.Validate(this, pageFrom, pageTo);
        }

        #endregion Validation

        protected virtual void OnForegroundChanged(Color oldForeground, Color newForeground)
        {
        }

        protected virtual void OnTypeChanged(string oldType, string newType)
        {
        }

        protected virtual void OnTextChanged(string oldText, string newText)
        {
        }

        protected virtual void OnBarcodeOptionsChanged(IBarcodeOptions old, IBarcodeOptions newOptions)
        {
            if (old != null)
            {
                old.PropertyChanged -= OnForwardPropertyChanged;
            }

            if (newOptions != null)
            {
                newOptions.PropertyChanged += OnForwardPropertyChanged;
            }

            // The property set is invalidated when options are attached where there were none, or
            // when the new options list different names, compared in order.
            if (old == null || !old.AvailableProperties.SequenceEqual(newOptions?.AvailableProperties))
            {
                InvalidateAvailableProperties();
            }
        }

        protected virtual void OnSourceChanged(IBarcodeDataSource oldSource, IBarcodeDataSource newSource)
        {
            if (oldSource != null)
            {
                oldSource.PropertyChanged -= OnSourcePropertyChanged;
            }

            if (newSource != null)
            {
                newSource.PropertyChanged += OnSourcePropertyChanged;
            }

            // Runs after resubscribing so the new source's current values are shown at once.
            RefreshText();
        }

        protected override void OnMessageReceived(DiagramMessage message)
        {
            m_Handler?.HandleMessage(message);

            // Only data-view sources react: if the message reports removal of the element equal to
            // the source's underlying data source, the source unregisters it and stops referring
            // to the removed data.
            if (message.Id == DiagramMessage.DataSourcesChangedId)
            {
                if (Source is DataViewBarcodeDataSource dataViewSource)
                {
                    var data = message as PayloadMessage<CollectionChangeEventArgs>;

                    if (data.Data.Action == CollectionChangeAction.Remove && data.Data.Element.Equals(dataViewSource.DataSource.Source))
                    {
                        dataViewSource.UnregisterDataSource();
                    }
                }
            }
        }

        protected override void OnAttachedToGraph(IGraphController controller)
        {
            base.OnAttachedToGraph(controller);

            // Only sources that implement IGraphControllerAware receive attach and detach notices.
            if (m_Source is IGraphControllerAware aware)
            {
                aware.AttachedToGraph(controller);
            }
        }

        protected override void OnDettachedFromGraph(IGraphController controller)
        {
            base.OnDettachedFromGraph(controller);

            if (m_Source is IGraphControllerAware aware)
            {
                aware.DettachedFromGraph(controller);
            }
        }

        #region Internals

        private void OnSourcePropertyChanged(object o, PropertyChangedEventArgs a)
        {
            RefreshText();
        }

        private void OnForwardPropertyChanged(object o, PropertyChangedEventArgs a)
        {
            // Options' changes are re-raised as changes of this item under the same name, matching
            // the names exposed by GetAvailableProperties.
            NotifyPropertyChanged(a.PropertyName);
        }

        private void RefreshText()
        {
            // The source is enumerated as a sequence of values; when it is empty, Text keeps its
            // last value and only the handler is cleared.
            if (m_Source == null || !m_Source.Any())
            {
                m_Handler = null;
            }
            else
            {
                // A source yielding "A1" then "A2" shows "A1"; a null first value shows "barcode".
                // The handler gets a callback that writes each value it produces into Text, plus
                // the source and its length.
                Text = m_Source.FirstOrDefault() ?? "barcode";
                m_Handler = new PrintDataSourceHandler(data => Text = data, m_Source, m_Source.GetLength(), false, 0, 0);
            }
        }

        private void OnSetType(string old, string newValue)
        {
            // The validator is looked up by the new type code before subclasses react to the
            // change; a type with no built-in validator gets none.
            BarcodeValidator.BuildInValidators.TryGetValue(newValue, out m_Validator);
            OnTypeChanged(old, newValue);
        }

        #endregion Internals
    }
}
