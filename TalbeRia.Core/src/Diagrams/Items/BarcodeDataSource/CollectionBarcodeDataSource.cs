namespace TalbeRia.Core.Diagrams.Items.BarcodeDataSource
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Threading.Tasks;
    using TalbeRia.Core.Diagrams.Base;
    using TalbeRia.Core.Diagrams.Serialization;

    /// <summary>
    /// Provides an <see cref="IBarcodeDataSource"/> based on an in memory <see cref="List{T}"/>.
    /// </summary>
    public class CollectionBarcodeDataSource : BindableBase, IBarcodeDataSource
    {
        private readonly List<string> _data;

        /// <summary>
        /// Initializes a new instance of the <see cref="CollectionBarcodeDataSource"/> class.
        /// </summary>
        public CollectionBarcodeDataSource()
        {
            _data = new List<string>();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="CollectionBarcodeDataSource"/> class.
        /// </summary>
        /// <param name="data">The content of this <see cref="CollectionBarcodeDataSource"/>.</param>
        public CollectionBarcodeDataSource(IEnumerable<string> data)
        {
            // Copies the input, so later changes to the caller's sequence do not affect this
            // source.
            _data = new List<string>(data);
        }

        /// <summary>
        /// Gets the XML element name.
        /// </summary>
        public static string XmlElementName => "CollectionBarcodeDataSource";

        /// <summary>
        /// Gets the name of XML element used during serialization.
        /// </summary>
        public string ElementName => XmlElementName;

        #region IBarcodeDataSource Members

        /// <summary>
        /// Gets the number of items in this data source.
        /// </summary>
        /// <returns>The number of items.</returns>
        public Task<long> GetLength() => Task.FromResult<long>(_data.Count);

        /// <summary>
        /// Adds the <paramref name="items"/> to this data source.
        /// </summary>
        /// <param name="items">The items to add.</param>
        public void AddRange(IEnumerable<string> items)
        {
            _data.AddRange(items);
        }

        #endregion

        #region IEnumerable Members

        /// <summary>
        /// Returns an enumerator over the items of this data source.
        /// </summary>
        /// <returns>The enumerator.</returns>
        public IEnumerator<string> GetEnumerator()
        {
            return _data.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return _data.GetEnumerator();
        }

        #endregion

        #region ISerializable Members

        /// <summary>
        /// Serializes this instance to the specified <paramref name="info"/>.
        /// </summary>
        /// <param name="info">The serialization info.</param>
        public void Serialize(XmlSerializationInfo info)
        {
            // All entries are joined into one content string; an entry containing the separator
            // would split into several entries when loaded.
            info.AddContent(string.Join(StringConstants.ContentSeparator, _data.ToArray()));
        }

        /// <summary>
        /// Deserializes from the specified <paramref name="info" />.
        /// </summary>
        /// <param name="info">The deserialization info.</param>
        public void Deserialize(XmlSerializationInfo info)
        {
            var content = info.GetContent();

            // Appends to existing data rather than replacing it. Empty entries are dropped, so
            // blank barcodes do not survive a round trip.
            _data.AddRange(content.Split(new[] { StringConstants.ContentSeparator }, StringSplitOptions.RemoveEmptyEntries));
        }

        #endregion
    }
}
