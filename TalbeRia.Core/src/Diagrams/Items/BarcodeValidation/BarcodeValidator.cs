namespace TalbeRia.Core.Diagrams.Items.BarcodeValidation
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using TalbeRia.Core.Diagrams.Base;

    /// <summary>
    /// Barcode format validator.
    /// </summary>
    public class BarcodeValidator
    {
        /// <summary>
        /// Builds-in validators for common code128 barcodes.
        /// </summary>
        public static IDictionary<string, BarcodeValidator> BuildInValidators { get; } = new BarcodeValidator[]
        {
            new BarcodeValidator("ANSI", true, new Rule(Rule.BarcodeCodeType.ASCII, 44)),
            new BarcodeValidator("ASCII", false, new Rule(Rule.BarcodeCodeType.ASCII, 48)),
            new BarcodeValidator("CASE_CODE_993_BCD_16", true, new Rule(Rule.BarcodeCodeType.Numbers, 13, 12)),
            new BarcodeValidator("CASE_CODE_SCC_14", true, new Rule(Rule.BarcodeCodeType.Numbers, 8, 7)),
            new BarcodeValidator("CEI_143_BCD_16", true, new Rule(Rule.BarcodeCodeType.Numbers, 12, 11)),
            new BarcodeValidator("CEI_143_BCD_16S", true, new Rule(Rule.BarcodeCodeType.Numbers, 7, 6)),
            new BarcodeValidator("CODE_993_BCD_15", true, new Rule(Rule.BarcodeCodeType.Numbers, 13, 13)),
            new BarcodeValidator("CODE_993_BCD_16", true, new Rule(Rule.BarcodeCodeType.Numbers, 13)),
            new BarcodeValidator("CODE_SCC_14", true, 1, new Rule(Rule.BarcodeCodeType.ASCII, 3832, 12)),
            new BarcodeValidator("EIA_BCD_31", true, new Rule(Rule.BarcodeCodeType.ASCII, 2335)),
            new BarcodeValidator("EIA_BCD_34", true, new Rule(Rule.BarcodeCodeType.ASCII, 1850), new Rule(Rule.BarcodeCodeType.Numbers, 2725)),
            new BarcodeValidator("ODETTE_BCD_30", true, 1, new Rule(Rule.BarcodeCodeType.ASCII, 1520), new Rule(Rule.BarcodeCodeType.Numbers, 2509)),
        }
            .ToDictionary(c => c.Symbology);

        /// <summary>
        /// Initializes a new instance of the <see cref="BarcodeValidator"/> class.
        /// </summary>
        /// <param name="symbology">The barcode symbology.</param>
        /// <param name="isChecksumRequired">Wheter the barcode checksum is required.</param>
        /// <param name="rules">The <see cref="Rules"/> that define the required barcode datasource.</param>
        public BarcodeValidator(string symbology, bool isChecksumRequired, params Rule[] rules)
        {
            Symbology = symbology;
            IsChecksumRequired = isChecksumRequired;
            AspectRatio = null;
            Rules = rules;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="BarcodeValidator"/> class.
        /// </summary>
        /// <param name="symbology">The barcode symbology.</param>
        /// <param name="isChecksumRequired">Wheter the barcode checksum is required.</param>
        /// <param name="requiredAspectRatio">The <see cref="IBarcodeDiagramItem"/> required aspect ratio (width/height).</param>
        /// <param name="rules">The <see cref="Rules"/> that define the required barcode datasource.</param>
        public BarcodeValidator(string symbology, bool isChecksumRequired, float requiredAspectRatio, params Rule[] rules)
        {
            Symbology = symbology;
            IsChecksumRequired = isChecksumRequired;
            AspectRatio = requiredAspectRatio;
            Rules = rules;
        }

        /// <summary>
        /// Gets the <see cref="IBarcodeDiagramItem.Symbology"/> this validator validates.
        /// </summary>
        public string Symbology { get; }

        /// <summary>
        /// Gets the validation <see cref="Rule"/>s.
        /// </summary>
        public IReadOnlyList<Rule> Rules { get; }

        /// <summary>
        /// Gets a value indicating whether <see cref="IBarcodeDiagramItem.Symbology"/>'s
        /// embedded checksum is required.
        /// </summary>
        public bool IsChecksumRequired { get; }

        /// <summary>
        /// Gets the required aspect ratio (width/height), if any.
        /// </summary>
        float? AspectRatio { get; }

        /// <summary>
        /// Validates the <paramref name="barcode"/>.
        /// </summary>
        /// <param name="barcode">The <see cref="IBarcodeDiagramItem"/> to validate.</param>
        /// <param name="pageFrom">The first page as defined by the printing dialog.</param>
        /// <param name="pageTo">The last page as defined by the printing dialog.</param>
        /// <returns>The results of the validation.</returns>
        public ValidationResult Validate(IBarcodeDiagramItem barcode, int? pageFrom, int? pageTo)
        {
            // Invalid barcode type.
            if (barcode.Type != Symbology)
            {
                // A validator only applies to its own symbology; a mismatch fails with no
                // offending pages listed.
                return new ValidationResult(this, false, Enumerable.Empty<int>());
            }

            // Invalid checksum.
            if (IsChecksumRequired && !barcode.AddChecksum)
            {
                // A required checksum that the item does not add fails the whole barcode, not
                // individual pages.
                return new ValidationResult(this, false, Enumerable.Empty<int>());
            }

            // Invalid aspect ratio.
            if (AspectRatio.HasValue &&
                (float.IsNaN(barcode.Size.Width) || float.IsNaN(barcode.Size.Height) ||
                Math.Abs((barcode.Size.Width / barcode.Size.Height) - AspectRatio.Value) > 0.1))
            {
                return new ValidationResult(this, false, Enumerable.Empty<int>());
            }

            IEnumerable<string> sources = barcode.Source;
            if (pageFrom != null)
            {
                // Pages are 1-based, so pageFrom 3 skips the first two entries.
                sources = sources.Skip(pageFrom.Value - 1);

                if (pageTo != null)
                {
                    // Takes the inclusive range; pageFrom 3 and pageTo 5 take 5 - 2 = 3 entries.
                    // pageTo is used only when pageFrom is also given.
                    sources = sources.Take(pageTo.Value - (pageFrom.Value - 1));
                }
            }

            // Verify each page individually and collect all failures.
            var failedPages = new List<int>();
            // Numbering starts at pageFrom so reported failures match the printed page numbers
            // rather than positions in the range.
            int pageCount = pageFrom ?? 1;
            foreach (var page in sources)
            {
                // A page passes if any one rule matches, so rules act as alternatives, e.g. ASCII
                // of one length or digits of another.
                bool valid = Rules.Any(p => p.IsCodeValid(page));

                if (!valid)
                {
                    failedPages.Add(pageCount);
                }

                ++pageCount;
            }

            // Valid only when no page failed; an empty source therefore counts as valid.
            return new ValidationResult(this, failedPages.Count == 0, failedPages);
        }

        /// <summary>
        /// Builds a short <see cref="string"/> description of this validator.
        /// </summary>
        /// <returns>>A short <see cref="string"/> description of this validator.</returns>
        public string BuildDescription()
        {
            var description = new System.Text.StringBuilder();

            // Datasource
            if (Rules.Count == 1 && Rules[0].CodeType == Rule.BarcodeCodeType.Numbers)
            {
                description.Append("Digits");
            }
            else
            {
                description.Append("ASCII");
            }

            // ValidLength
            description.Append(" of length ");

            // Remembers the last phrasing used (1 = exact, 2 = range) so "exactly" or "between" is
            // not repeated for consecutive rules of the same kind.
            int flag = -1;
            foreach (var rule in Rules)
            {
                string dataType = rule.CodeType == Rule.BarcodeCodeType.Numbers ? "digit" : "character";

                // A minimum of 1 is described as an exact length of the maximum, e.g. a rule of 44
                // with minimum 1 reads "exactly 44 character(s)".
                if (rule.MinCodeLength == 1 || rule.MinCodeLength == rule.MaxCodeLength)
                {
                    if (flag != 1)
                    {
                        description.Append("exactly ");
                    }

                    description.AppendFormat("{0} {1}(s)", rule.MaxCodeLength, dataType);

                    flag = 1;
                }
                else
                {
                    if (flag != 2)
                    {
                        description.Append("between ");
                    }

                    description.AppendFormat("{0} and {1} {2}(s)", rule.MinCodeLength, rule.MaxCodeLength, dataType);

                    flag = 2;
                }

                description.Append(" or ");
            }

            // Drops the trailing " or " (4 characters) added after the last rule; this requires at
            // least one rule.
            description.Remove(description.Length - 4, 4);

            // Checksum
            description.Append(" with ");
            description.AppendFormat("{0}checksum", IsChecksumRequired ? string.Empty : "no ");

            return description.ToString();
        }
    }
}
