using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using TalbeRia.Core.Diagrams.Base;
using TalbeRia.Core.Diagrams.Serialization;

namespace TalbeRia.Core.Diagrams.Items.BarcodeDataSource
{
    /// <summary>
    /// Barcode data provider that outputs sequential numeric values.
    /// </summary>
    public class SequenceBarcodeDataSource : BindableBase, IBarcodeDataSource
    {
        /// <summary>
        /// Maps a serialized child element name to the end condition type that reads it; only
        /// "evec" and "nlec" are known, so any other element yields no end condition on load.
        /// </summary>
        static readonly DictionaryItemFactory<SequenceEndCondition> EndConditionModelFactory;

        long _start;
        long _increment;
        byte _leadingZeroes;
        string _textBefore;
        string _textAfter;
        SequenceEndCondition _endCondition;

        static SequenceBarcodeDataSource()
        {
            EndConditionModelFactory = new DictionaryItemFactory<SequenceEndCondition>();
            // Each registration creates a fresh instance per read, so deserialized sources never
            // share an end condition object.
            EndConditionModelFactory.AddCreateFunction(EndingValueSequenceEndCondition.XmlElementName, () => new EndingValueSequenceEndCondition());
            EndConditionModelFactory.AddCreateFunction(NumberOfLabelsSequenceEndCondition.XmlElementName, () => new NumberOfLabelsSequenceEndCondition());
        }

        /// <summary>
        /// Initializes a sequence that starts at 1, steps by 1 and ends after one label.
        /// </summary>
        public SequenceBarcodeDataSource() : this(1, 1, new NumberOfLabelsSequenceEndCondition(1))
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="SequenceBarcodeDataSource"/> class.
        /// </summary>
        /// <param name="start">The value to start the sequence at.</param>
        /// <param name="increment">The amount to increment the sequence by for each iteration.</param>
        /// <param name="endCondition">The object used to determine when the sequence should end.</param>
        public SequenceBarcodeDataSource(long start, long increment, SequenceEndCondition endCondition)
        {
            // These go through the property setters, so change notifications are raised and the
            // end condition handler is attached from the start.
            Start = start;
            Increment = increment;
            EndCondition = endCondition;
        }

        /// <summary>
        /// Gets the name of the XML element used when serializing.
        /// </summary>
        public static string XmlElementName => "sb";

        /// <summary>
        /// Gets or sets the number of leading zeroes to pad the values with.
        /// </summary>
        public byte LeadingZeroes
        {
            get => _leadingZeroes;
            set => SetProperty(ref _leadingZeroes, value);
        }

        /// <summary>
        /// Gets or sets the value to start the sequence at.
        /// </summary>
        public long Start
        {
            get => _start;
            set => SetProperty(ref _start, value);
        }

        /// <summary>
        /// Gets or sets the amount to increment the sequence by for each iteration.
        /// </summary>
        public long Increment
        {
            get => _increment;
            set => SetProperty(ref _increment, value);
        }

        /// <summary>
        /// Gets or sets the text that should be output at the beginning of each label.
        /// </summary>
        public string TextBefore
        {
            get => _textBefore;
            set => SetProperty(ref _textBefore, value);
        }

        /// <summary>
        /// Gets or sets the text that should be output at the end of each label.
        /// </summary>
        public string TextAfter
        {
            get => _textAfter;
            set => SetProperty(ref _textAfter, value);
        }

        /// <summary>
        /// Gets or sets the object used to determine when the sequence should end.
        /// </summary>
        public SequenceEndCondition EndCondition
        {
            get => _endCondition;
            set
            {
                // The old value is captured before SetProperty replaces the field, because it is
                // needed to detach the handler afterwards.
                var oldValue = _endCondition;

                // Handlers are moved only when the value really changes; assigning the same
                // condition again leaves exactly one subscription.
                if (SetProperty(ref _endCondition, value))
                {
                    if (oldValue != null)
                        oldValue.PropertyChanged -= EndCondition_OnPropertyChanged;

                    if (value != null)
                        value.PropertyChanged += EndCondition_OnPropertyChanged;
                }
            }
        }

        /// <summary>
        /// Returns the number of items that this object will generate.
        /// </summary>
        public Task<long> GetLength() => Task.FromResult(EndCondition.GetLength(this));

        /// <summary>
        /// Gets the name of the XML element used when serializing this instance.
        /// </summary>
        public string ElementName => XmlElementName;

        /// <summary>
        /// Serializes the specified object to the specified XML serialization info.
        /// </summary>
        public void Serialize(XmlSerializationInfo info)
        {
            info.AddProperty("LeadingZeroes", LeadingZeroes);
            info.AddProperty("Start", Start);
            info.AddProperty("Increment", Increment);

            // Empty and null text are both left out of the output, so after a round trip either
            // one comes back as null.
            if (!String.IsNullOrEmpty(TextBefore))
                info.AddProperty("TextBefore", TextBefore);

            if (!String.IsNullOrEmpty(TextAfter))
                info.AddProperty("TextAfter", TextAfter);

            // The end condition is written as the only subitem; Deserialize relies on there being
            // at most one.
            info.AddSubitem(EndCondition);
        }

        /// <summary>
        /// Deserializes the specified object from the specified XML deserialization info.
        /// </summary>
        public void Deserialize(XmlSerializationInfo info)
        {
            // LeadingZeroes, Start and Increment are read unconditionally, so they must always be
            // present in the serialized data.
            LeadingZeroes = info.ReadByteProperty("LeadingZeroes");
            Start = info.ReadInt64Property("Start");
            Increment = info.ReadInt64Property("Increment");

            if (info.ContainsProperty("TextBefore"))
                TextBefore = info.ReadStringProperty("TextBefore");

            if (info.ContainsProperty("TextAfter"))
                TextAfter = info.ReadStringProperty("TextAfter");

            // SingleOrDefault throws if more than one recognised end condition is present and
            // gives null if none is, which makes GetLength and enumeration fail later.
            EndCondition = info.GetSubitems(EndConditionModelFactory).SingleOrDefault();
        }

        /// <summary>
        /// Returns an enumerator that iterates through the collection.
        /// </summary>
        public IEnumerator<string> GetEnumerator() => new SequenceEnumerator(this);

        /// <summary>
        /// Returns an enumerator that iterates through a collection.
        /// </summary>
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        /// <summary>
        /// Any change inside the end condition is reported as a change of EndCondition itself, so
        /// listeners on the data source see edits to its limit.
        /// </summary>
        void EndCondition_OnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Raise a change event.
            NotifyPropertyChanged("EndCondition");
        }
    }
}
