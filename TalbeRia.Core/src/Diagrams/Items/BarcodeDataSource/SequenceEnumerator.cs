using System;
using System.Collections;
using System.Collections.Generic;

namespace TalbeRia.Core.Diagrams.Items.BarcodeDataSource
{
    /// <summary>
    /// Enumerator that yields values from a <see cref="SequenceBarcodeDataSource"/>.
    /// </summary>
    public class SequenceEnumerator : IEnumerator<string>
    {
        readonly SequenceBarcodeDataSource _dataSource;
        readonly string _paddingFormat;

        string _current;
        long _currentIndex;
        long _currentValue;

        /// <summary>
        /// Initializes a new instance of the <see cref="SequenceEnumerator"/> class.
        /// </summary>
        /// <param name="dataSource">The sequence data source.</param>
        public SequenceEnumerator(SequenceBarcodeDataSource dataSource)
        {
            _dataSource = dataSource;
            // The zero format is as wide as the digits of Start plus LeadingZeroes and is fixed
            // when the enumerator is built, so later values with more digits are just wider. Start
            // 42 with 2 leading zeroes gives "0000", which formats 42 as "0042".
            _paddingFormat = new string('0', dataSource.LeadingZeroes + GetNumberOfDigits(dataSource.Start));
            Reset();
        }

        /// <summary>
        /// Gets the current sequence data source.
        /// </summary>
        public SequenceBarcodeDataSource DataSource => _dataSource;

        /// <summary>
        /// Gets the current item being enumerated.
        /// </summary>
        public string Current => _current;

        /// <summary>
        /// Gets the index of the current item.
        /// </summary>
        public long CurrentIndex => _currentIndex;

        /// <summary>
        /// Gets the numeric value of the current item.
        /// </summary>
        public long CurrentValue => _currentValue;

        /// <summary>
        /// Gets the current element in the collection.
        /// </summary>
        /// <returns>
        /// The current element in the collection.
        /// </returns>
        object IEnumerator.Current => Current;

        /// <summary>
        /// Performs application-defined tasks associated with freeing, releasing, or resetting unmanaged resources.
        /// </summary>
        public void Dispose()
        {
        }

        /// <summary>
        /// Advances the enumerator to the next element of the collection.
        /// </summary>
        /// <returns>
        /// true if the enumerator was successfully advanced to the next element; false if the enumerator has passed the end of the collection.
        /// </returns>
        public bool MoveNext()
        {
            // The end condition is checked before advancing, so a finished enumerator stays
            // finished on later calls.
            if (!_dataSource.EndCondition.HasMore(this))
                return false;

            // Reset puts the value one step before Start, so the first call yields exactly Start.
            _currentValue += _dataSource.Increment;

            var currentValue = $"{_dataSource.TextBefore}{_currentValue.ToString(_paddingFormat)}{_dataSource.TextAfter}";

            _currentIndex++;

            // The condition is checked again after advancing, and the built string is kept only if
            // it still holds; a value that passes the limit is never exposed as Current.
            var hasMore = _dataSource.EndCondition.HasMore(this);

            if (hasMore)
                _current = currentValue;

            return hasMore;
        }

        /// <summary>
        /// Sets the enumerator to its initial position, which is before the first element in the collection.
        /// </summary>
        public void Reset()
        {
            _current = null;
            _currentIndex = -1;
            // Together with the index of -1, this places the enumerator one step before the first
            // element.
            _currentValue = _dataSource.Start - _dataSource.Increment;
        }

        private static int GetNumberOfDigits(long value)
        {
            // Zero counts as having no digits, so with Start 0 the width is LeadingZeroes alone,
            // and a width of zero gives an empty format string.
            if (value == 0)
                return 0;

            // The digit count uses the magnitude, so a negative Start counts as many digits as its
            // positive value. 1000 gives floor(3)+1 = 4.
            return Convert.ToInt32(Math.Floor(Math.Log10(Math.Abs(value)))) + 1;
        }
    }
}
