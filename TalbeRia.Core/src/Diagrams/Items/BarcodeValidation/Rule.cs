namespace TalbeRia.Core.Diagrams.Items.BarcodeValidation
{
    using System.Text;
    using System.Text.RegularExpressions;

    /// <summary>
    /// Barcode validation rule.
    /// </summary>
    public class Rule
    {
        /// <summary>
        /// Lengths are unsigned, so a negative length cannot be configured.
        /// </summary>
        uint _min;
        uint _max;
        BarcodeCodeType _type;
        Regex _matcher;

        /// <summary>
        /// Initializes a new instance of the <see cref="Rule"/> class.
        /// </summary>
        /// <param name="codeType">The expected <see cref="BarcodeCodeType"/>.</param>
        /// <param name="maxCodeLength">The maximum <see cref="BarcodeCodeType"/>.</param>
        public Rule(BarcodeCodeType codeType, uint maxCodeLength)
            : this(codeType, maxCodeLength, 1)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Rule"/> class.
        /// </summary>
        /// <param name="codeType">The expected <see cref="BarcodeCodeType"/>.</param>
        /// <param name="maxCodeLength">The maximum <see cref="BarcodeCodeType"/>.</param>
        /// <param name="minCodeLength">The minimum code length.</param>
        public Rule(BarcodeCodeType codeType, uint maxCodeLength, uint minCodeLength)
        {
            _min = minCodeLength;
            _max = maxCodeLength;
            _type = codeType;
        }

        /// <summary>
        /// Gets the minimum length of <see cref="BarcodeCodeType"/>.
        /// </summary>
        public uint MinCodeLength => _min;

        /// <summary>
        /// Gets the maximum length of <see cref="BarcodeCodeType"/>.
        /// </summary>
        public uint MaxCodeLength => _max;

        /// <summary>
        /// Gets the expected <see cref="BarcodeCodeType"/>.
        /// </summary>
        public BarcodeCodeType CodeType => _type;

        /// <summary>
        /// Verifies the given <paramref name="code"/>.
        /// </summary>
        /// <param name="code">The code to check.</param>
        /// <returns><c>true</c> if the <paramref name="code"/> adheres to this validation; otherwise, <c>false</c>.</returns>
        public bool IsCodeValid(string code)
        {
            // The pattern is built on first use and cached; the fields it depends on never change
            // after construction.
            if (_matcher == null)
            {
                _matcher = BuildMatchingRegex();
            }

            return _matcher.IsMatch(code);
        }

        Regex BuildMatchingRegex()
        {
            var pattern = new StringBuilder();
            pattern.Append('^');

            if (_type == BarcodeCodeType.ASCII)
            {
                pattern.Append(@"[\x00-\x7F]");
            }
            else
            {
                pattern.AppendFormat(@"[0-9]");
            }

            // Braces are doubled to emit a literal quantifier; min 7 and max 8 on digits gives
            // ^[0-9]{7,8}$.
            pattern.AppendFormat("{{{0},{1}}}", _min, _max);
            pattern.Append('$');

            // Anchored at both ends, so the whole code must match, not just a part of it.
            return new Regex(pattern.ToString());
        }

        /// <summary>
        /// Defines the expected datasource.
        /// </summary>
        public enum BarcodeCodeType
        {
            /// <summary>
            /// The datasource must tbe made up of only numbers.
            /// </summary>
            Numbers,

            /// <summary>
            /// The datasource must be only ASCII (7-bit ASCII, UTF-8 and UTF-16 support all Code128 characters).
            /// </summary>
            ASCII
        }
    }
}
