using System.Collections;
using System.Collections.Generic;
using System.Threading.Tasks;
using TalbeRia.Core.Diagrams.Base;
using TalbeRia.Core.Diagrams.Serialization;

namespace TalbeRia.Core.Diagrams.Items.BarcodeDataSource
{
    /// <summary>
    /// Provides a data source with a single value.
    /// </summary>
    public class SingleValueBarcodeDataSource : BindableBase, IBarcodeDataSource
    {
        string _value;

        /// <summary>
        /// Initializes a new instance of the <see cref="SingleValueBarcodeDataSource"/> class.
        /// </summary>
        public SingleValueBarcodeDataSource()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="SingleValueBarcodeDataSource"/> class.
        /// </summary>
        /// <param name="value">The value of the data source.</param>
        public SingleValueBarcodeDataSource(string value)
        {
            // The constructor writes the field directly, so setting the value here raises no
            // change notification.
            _value = value;
        }

        /// <summary>
        /// Gets the name of the XML element used when serializing.
        /// </summary>
        public static string XmlElementName => "Value";

        /// <summary>
        /// Gets or sets the value of the data source.
        /// </summary>
        public string Value
        {
            get => _value;
            set => SetProperty(ref _value, value);
        }

        /// <summary>
        /// Returns the number of items that this object will generate.
        /// </summary>
        public Task<long> GetLength() => Task.FromResult(1L);

        /// <summary>
        /// Gets the name of the XML element used when serializing this instance.
        /// </summary>
        public string ElementName => XmlElementName;

        /// <summary>
        /// Returns an enumerator that iterates through the collection.
        /// </summary>
        public IEnumerator<string> GetEnumerator()
        {
            // Always exactly one item is yielded, even when the value is null, which matches
            // GetLength returning 1.
            yield return _value;
        }

        /// <summary>
        /// Returns an enumerator that iterates through a collection.
        /// </summary>
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        /// <summary>
        /// Serializes the specified object to the specified XML serialization info.
        /// </summary>
        public void Serialize(XmlSerializationInfo info) => info.AddContent(_value);

        /// <summary>
        /// Deserializes the specified object from the specified XML deserialization info.
        /// </summary>
        public void Deserialize(XmlSerializationInfo info) => _value = info.GetContent();
    }
}
