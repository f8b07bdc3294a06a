using System.Collections.Generic;
using System.Linq;
using TalbeRia.Core.Diagrams.Base;
using TalbeRia.Core.Diagrams.Items.BarcodeValidation;

namespace TalbeRia.Core.Diagrams
{
    /// <summary>
    /// Helpers over a graph controller for walking its items and checking barcodes across all
    /// layers.
    /// </summary>
    public static class GraphExtensions
    {
        /// <summary>
        ///     Enumerates diagram items of all layers.
        /// </summary>
        /// <param name="controller">Controller to enumer items from</param>
        public static IEnumerable<IDiagramItem> EnumerateItems(this IGraphController controller)
        {
            // Items are yielded lazily, layer by layer in Layers order, so changing a layer while
            // iterating is up to the caller's collections.
            foreach(IDiagramLayer layer in controller.Layers)
            {
                foreach(IDiagramItem item in layer.EnumerateItems())
                {
                    yield return item;
                }
            }
        }

        /// <summary>
        ///     Gets invalid barcodes for a given range of pages.
        /// </summary>
        /// <param name="pageFrom">Page number to start checking at. If null the range begins from the first page.</param>
        /// <param name="pageTo">Page number to end checking at. If null the range ends with the last page.</param>
        public static IReadOnlyCollection<ValidationResult> GetInvalidBarcodes(this IGraphController controller, int? pageFrom = null, int? pageTo = null)
        {
            // Every barcode item is validated for the same page range, and only failures are kept;
            // the array is materialised so the result does not re-run validation when enumerated
            // again.
            return controller
                .EnumerateItems()
                .OfType<IBarcodeDiagramItem>()
                .Select(c => c.Validate(pageFrom, pageTo))
                .Where(c => c?.IsValid == false)
                .ToArray();
        }
    }
}
