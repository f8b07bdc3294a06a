namespace TalbeRia.Core.Diagrams.Items.BarcodeDataSource
{
    using System.Collections;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading.Tasks;
    using TalbeRia.Core.Diagrams.Base;
    using TalbeRia.Core.Diagrams.Data;
    using TalbeRia.Core.Diagrams.Serialization;

    /// <summary>
    /// Provides an <see cref="IBarcodeDataSource"/> based on a <see cref="DataView"/> object.
    /// </summary>
    public class DataViewBarcodeDataSource : BindableBase, IBarcodeDataSource, IGraphControllerAware, IDataSourceTarget
    {
        DataView _dataSource;
        DataView.DataViewQuery _query;
        IGraphController _controller;

        /// <summary>
        /// Gets the XML element name.
        /// </summary>
        public static string XmlElementName => "DataViewBarcodeDataSource";

        /// <summary>
        /// Gets or sets the <see cref="DataView"/> of this data source.
        /// </summary>
        public DataView DataSource
        {
            get { return _dataSource; }
            private set
            {
                var old = _dataSource;

                // Rewiring only happens when the view actually changes, so handlers are never
                // attached twice to the same source.
                if (SetProperty(ref _dataSource, value, nameof(DataSource)))
                {
                    if (old != null)
                    {
                        // Detach from the old view before attaching the new one so only the
                        // current view raises availability and data events.
                        old.Unregister();
                        _query = null;

                        old.Source.IsAvailableChanged -= OnIsAvailableChanged;
                        old.Source.DataChanged -= OnDataChanged;
                    }

                    if (_dataSource != null)
                    {
                        _dataSource.Register();
                        _query = _dataSource.Query;

                        _dataSource.Source.IsAvailableChanged += OnIsAvailableChanged;
                        _dataSource.Source.DataChanged += OnDataChanged;
                    }
                }
            }
        }

        #region IBarcodeDataSource Members

        /// <summary>
        /// Gets the number of items in this data source.
        /// </summary>
        /// <returns>The number of items.</returns>
        public Task<long> GetLength()
        {
            if (_dataSource == null)
            {
                // With no view attached, the length is zero rather than an error.
                return Task.FromResult(0L);
            }

            return _dataSource.GetLength();
        }

        #endregion

        /// <summary>
        /// Gets the name of XML element used during serialization.
        /// </summary>
        public string ElementName => XmlElementName;

        #region ISerializable Members

        /// <summary>
        /// Serializes this instance to the specified <paramref name="info"/>.
        /// </summary>
        /// <param name="info">The serialization info.</param>
        public void Serialize(XmlSerializationInfo info)
        {
            // Only the query is persisted; the view itself is recreated from it when the source is
            // attached to a graph.
            if (_query != null)
            {
                info.AddSubitem(_query);
            }
        }

        /// <summary>
        /// Deserializes from the specified <paramref name="info" />.
        /// </summary>
        /// <param name="info">The deserialization info.</param>
        public void Deserialize(XmlSerializationInfo info)
        {
            // Restores only the query; DataSource stays unset until AttachedToGraph builds a view
            // from it.
            _query = info.GetSubitems(new SimpleItemFactory<DataView.DataViewQuery>(a => new DataView.DataViewQuery())).SingleOrDefault();
        }

        #endregion

        #region IEnumerable Members

        /// <summary>
        /// Returns an enumerator over the items of this data source.
        /// </summary>
        /// <returns>The enumerator.</returns>
        public IEnumerator<string> GetEnumerator()
        {
            var ie = DataSource;

            // With no view attached, enumeration yields nothing instead of throwing.
            return (ie ?? Enumerable.Empty<string>()).GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return ((IEnumerable<string>)this).GetEnumerator();
        }

        #endregion

        #region IGraphControllerAware Members

        /// <summary>
        /// Called when this data source is attached to a graph.
        /// </summary>
        /// <param name="controller">The graph controller.</param>
        public void AttachedToGraph(IGraphController controller)
        {
            _controller = controller;

            if (_query != null)
            {
                // Needs the controller to turn the stored query into a live view.
                DataSource = _query.CreateDataView(controller);
            }
        }

        /// <summary>
        /// Called when this data source is detached from a graph.
        /// </summary>
        /// <param name="controller">The graph controller.</param>
        public void DettachedFromGraph(IGraphController controller)
        {
            if (_query != null)
            {
                _dataSource.Source.IsAvailableChanged -= OnIsAvailableChanged;
                _dataSource.Source.DataChanged -= OnDataChanged;
                _dataSource.Unregister();
                _dataSource = null;
            }

            _controller = null;
        }

        #endregion

        /// <summary>
        /// Clears the current <see cref="DataSource"/> to avoid leaks from <see cref="DataView"/>.<see cref="DataView.Unregister()"/>.
        /// </summary>
        internal void UnregisterDataSource()
        {
            DataSource = null;
        }

        void OnIsAvailableChanged()
        {
            // An empty property name signals that all properties may have changed.
            NotifyPropertyChanged(string.Empty);
        }

        void OnDataChanged()
        {
            if (_query != null && _controller != null)
            {
                // Rebuilds the view from the stored query so enumeration reflects the changed
                // data; skipped while detached from a graph.
                DataSource = _query.CreateDataView(_controller);
            }
        }

        #region IDataSourceTarget Members

        /// <summary>
        /// Changes the <see cref="DataSource"/> unless it already uses the same source and query.
        /// </summary>
        /// <param name="newSource">The new <see cref="DataView"/>.</param>
        public void ChangeDataSource(DataView newSource)
        {
            if (_dataSource != null)
            {
                // Equal source and query means the view would be identical, so re-registration is
                // skipped.
                if (newSource.Source == _dataSource?.Source && newSource.Query == _dataSource?.Query)
                {
                    return;
                }
            }

            DataSource = newSource;
        }

        #endregion
    }
}
