/*
 * Holds a hyphen-separated number as three string segments, built either from three separate parts
 * or by splitting one string, and joins the non-empty segments back with hyphens in ToString.
 */
using System.Text;

namespace TalbeRia.GHSWizard.Models
{
    public class CasNumber
    {
        private readonly string _segment1;
        private readonly string _segment2;
        private readonly string _segment3;

        public CasNumber()
        {
        }

        public CasNumber(string segment1, string segment2, string segment3)
        {
            _segment1 = segment1;
            _segment2 = segment2;
            _segment3 = segment3;
        }

        /// <summary>
        /// Splits on '-', so "7732-18-5" fills all three segments; any segments after the third are
        /// dropped. A null or empty input leaves all three null.
        /// </summary>
        public CasNumber(string casNumber)
        {
            if (!string.IsNullOrEmpty(casNumber))
            {
                var segments = casNumber.Split('-');
                if (segments.Length > 0)
                {
                    _segment1 = segments[0];
                }
                if (segments.Length > 1)
                {
                    _segment2 = segments[1];
                }
                if (segments.Length > 2)
                {
                    _segment3 = segments[2];
                }
            }
        }

        /// <summary>
        /// True when any segment is null or empty, so a partly filled number such as "7732--5" also
        /// counts as empty.
        /// </summary>
        public bool IsEmpty => string.IsNullOrEmpty(_segment1) || string.IsNullOrEmpty(_segment2) || string.IsNullOrEmpty(_segment3);

        public string Segment1 => _segment1;

        public string Segment2 => _segment2;

        public string Segment3 => _segment3;

        /// <summary>
        /// Empty segments are skipped and a hyphen is only added after existing text, so segments
        /// "7732", null, "5" give "7732-5".
        /// </summary>
        public override string ToString()
        {
            var sb = new StringBuilder();
            if (!string.IsNullOrEmpty(Segment1))
                sb.Append(Segment1);

            if (!string.IsNullOrEmpty(Segment2))
            {
                if (sb.Length > 0)
                    sb.Append("-");
                sb.Append(Segment2);
            }

            if (!string.IsNullOrEmpty(Segment3))
            {
                if (sb.Length > 0)
                    sb.Append("-");
                sb.Append(Segment3);
            }
            return sb.ToString();
        }
    }
}
