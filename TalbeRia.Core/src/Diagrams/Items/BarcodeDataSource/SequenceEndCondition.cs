using System.Globalization;
using TalbeRia.Core.Diagrams.Serialization;

namespace TalbeRia.Core.Diagrams.Items.BarcodeDataSource
{
    /// <summary>
    /// Determines the end condition of a sequence.
    /// </summary>
    public abstract class SequenceEndCondition : BindableBase, IXmlSerializable
    {
        /// <summary>
        /// Gets the name of the XML element used when serializing this instance.
        /// </summary>
        public abstract string ElementName { get; }

        /// <summary>
        /// Deserializes the specified object from the specified XML deserialization info.
        /// </summary>
        public abstract void Deserialize(XmlSerializationInfo info);

        /// <summary>
        /// Returns the number of items that will be generated.
        /// </summary>
        /// <param name="source">The current sequence data source.</param>
        public abstract long GetLength(SequenceBarcodeDataSource source);

        /// <summary>
        /// Returns whether the enumerator has more values to enumerate.
        /// </summary>
        /// <param name="enumerator">The current enumerator.</param>
        public abstract bool HasMore(SequenceEnumerator enumerator);

        /// <summary>
        /// Serializes the specified object to the specified XML serialization info.
        /// </summary>
        public abstract void Serialize(XmlSerializationInfo info);
    }

    /// <summary>
    /// A sequence end condition that ends at a specified value.
    /// </summary>
    public class EndingValueSequenceEndCondition : SequenceEndCondition
    {
        long _endValue;

        /// <summary>
        /// Initializes a new instance of the <see cref="EndingValueSequenceEndCondition"/> class.
        /// </summary>
        public EndingValueSequenceEndCondition()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="EndingValueSequenceEndCondition"/> class.
        /// </summary>
        /// <param name="endValue">The value to end on.</param>
        public EndingValueSequenceEndCondition(long endValue)
        {
            EndValue = endValue;
        }

        /// <summary>
        /// Gets the XML element name.
        /// </summary>
        public static string XmlElementName => "evec";

        /// <summary>
        /// Gets or sets the ending value.
        /// </summary>
        public long EndValue
        {
            get => _endValue;
            set => SetProperty(ref _endValue, value);
        }

        /// <summary>
        /// Gets the name of the XML element used when serializing this instance.
        /// </summary>
        public override string ElementName => XmlElementName;

        /// <summary>
        /// Returns whether the enumerator has more values to enumerate.
        /// </summary>
        /// <param name="enumerator">The current enumerator.</param>
        public override bool HasMore(SequenceEnumerator enumerator)
        {
            // The comparison follows the sign of Increment, so the sequence can count up or down
            // toward EndValue and EndValue itself is included.
            if (enumerator.DataSource.Increment > 0)
                return enumerator.CurrentValue <= EndValue;

            if (enumerator.DataSource.Increment < 0)
                return enumerator.CurrentValue >= EndValue;

            // A zero increment never has more, so a zero step yields no values instead of
            // repeating forever.
            return false;
        }

        /// <summary>
        /// Returns the number of items that will be generated.
        /// </summary>
        /// <param name="source">The current sequence data source.</param>
        public override long GetLength(SequenceBarcodeDataSource source) => source.Increment == 0 ? 0 : (EndValue - source.Start) / source.Increment + 1;

        /// <summary>
        /// Serializes the specified object to the specified XML serialization info.
        /// </summary>
        public override void Serialize(XmlSerializationInfo info) => info.AddContent(EndValue.ToString(CultureInfo.InvariantCulture));

        /// <summary>
        /// Deserializes the specified object from the specified XML deserialization info.
        /// </summary>
        public override void Deserialize(XmlSerializationInfo info) => EndValue = long.Parse(info.GetContent(), CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// A sequence end condition that ends after a specified number of labels.
    /// </summary>
    public class NumberOfLabelsSequenceEndCondition : SequenceEndCondition
    {
        long _maxCount;

        /// <summary>
        /// Initializes a new instance of the <see cref="NumberOfLabelsSequenceEndCondition"/> class.
        /// </summary>
        public NumberOfLabelsSequenceEndCondition()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="NumberOfLabelsSequenceEndCondition"/> class.
        /// </summary>
        /// <param name="count">The number of labels to generate.</param>
        public NumberOfLabelsSequenceEndCondition(long count)
        {
            MaxCount = count;
        }

        /// <summary>
        /// Gets the XML element name.
        /// </summary>
        public static string XmlElementName => "nlec";

        /// <summary>
        /// Gets or sets the number of labels to generate.
        /// </summary>
        public long MaxCount
        {
            get => _maxCount;
            set => SetProperty(ref _maxCount, value);
        }

        /// <summary>
        /// Gets the name of the XML element used when serializing this instance.
        /// </summary>
        public override string ElementName => XmlElementName;

        /// <summary>
        /// Returns whether the enumerator has more values to enumerate.
        /// </summary>
        /// <param name="enumerator">The current enumerator.</param>
        public override bool HasMore(SequenceEnumerator enumerator) => enumerator.CurrentIndex + 1 <= MaxCount;

        /// <summary>
        /// Returns the number of items that will be generated.
        /// </summary>
        /// <param name="source">The current sequence data source.</param>
        public override long GetLength(SequenceBarcodeDataSource source) => MaxCount;

        /// <summary>
        /// Serializes the specified object to the specified XML serialization info.
        /// </summary>
        public override void Serialize(XmlSerializationInfo info) => info.AddContent(MaxCount.ToString(CultureInfo.InvariantCulture));
        
        /// <summary>
        /// Deserializes the specified object from the specified XML deserialization info.
        /// </summary>
        public override void Deserialize(XmlSerializationInfo info) => MaxCount = long.Parse(info.GetContent(), CultureInfo.InvariantCulture);
    }
}
