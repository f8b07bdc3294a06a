namespace TalbeRia.Core.Diagrams.Items.BarcodeValidation
{
    using System.Collections.Generic;

    /// <summary>
    /// The result of the <seealso cref="BarcodeValidator"/>'s validation of an <see cref="Base.IBarcodeDiagramItem"/>.
    /// </summary>
    public class ValidationResult
    {
        /// <summary>
        /// Instances are read-only after construction.
        /// </summary>
        bool _validity;
        IEnumerable<int> _perDataSource;
        BarcodeValidator _validator;

        /// <summary>
        /// Initializes a new instance of the <see cref="ValidationResult"/> class.
        /// </summary>
        /// <param name="validator">The <see cref="BarcodeValidator"/> used.</param>
        /// <param name="valid">Is the <paramref name="validator"/>'s validation passed?</param>
        /// <param name="offendingPages">The pages that were invalid by their index.</param>
        public ValidationResult(BarcodeValidator validator, bool valid, IEnumerable<int> offendingPages)
        {
            _validator = validator;
            _validity = valid;
            // Stored as given and not copied; the page numbers are 1-based as produced by
            // BarcodeValidator.Validate.
            _perDataSource = offendingPages;
        }

        /// <summary>
        /// Gets a value inidicating wether the result of the validation was successful.
        /// </summary>
        public bool IsValid => _validity;

        /// <summary>
        /// Gets the pages that were in violation by their index.
        /// </summary>
        public IEnumerable<int> OffendingPages => _perDataSource;

        /// <summary>
        /// Gets the <see cref="BarcodeValidator"/> used to validate the <see cref="Base.IBarcodeDiagramItem"/>.
        /// </summary>
        public BarcodeValidator Validator => _validator;
    }
}
