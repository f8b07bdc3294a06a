using System.Printing;
using System.Threading.Tasks;
using System.Windows.Media;
using TalbeRia.Infrastructure.Model;
using TalbeRia.Controls.Diagrams;

namespace TalbeRia.Infrastructure
{
    /// <summary>
    /// Service that handles the creation of new labels and keeps track of all labels being used.
    /// </summary>
    public interface IxtaVexManagementService
    {
        /// <summary>
        /// Creates a new label for the specified supplies and ribbon types.
        /// </summary>
        /// <param name="supply">The information about the supplies to be used on the label.</param>
        /// <param name="ribbon">The information about the ribbon to be used on the label.</param>
        /// <param name="labelLength">The length of the label.</param>
        /// <returns>A new BrareLioLabelTemplate instance.</returns>
        BrarelioLabelTemplate CreateNew(SupplyInfo supply, RibbonInfo ribbon, decimal? labelLength, PageOrientation orientation);

        /// <summary>
        /// Creates a new label for the specified supplies and ribbon types.
        /// </summary>
        /// <param name="supply">The information about the supplies to be used on the label.</param>
        /// <param name="ribbon">The information about the ribbon to be used on the label.</param>
        /// <param name="labelLength">The length of the label.</param>
        /// <param name="title">The title of the new label.</param>
        /// <param name="document">An existing diagram document somewhere sets the default content of the label.</param>
        BrarelioLabelTemplate CreateNew(SupplyInfo supply, RibbonInfo ribbon, decimal? labelLength, PageOrientation orientation, string title, DiagramDocument document);

        /// <summary>
        /// Creates a new label based on the specified text.
        /// </summary>
        /// <param name="text">The text contained in the label.</param>
        /// <returns>A new BrareLioLabelTemplate instance.</returns>
        Task<BrarelioLabelTemplate> CreateFromText(string text);

        /// <summary>
        /// Creates a new label based on the specified text with a specific supply.
        /// </summary>
        /// <param name="text">The text contained in the label.</param>
        /// <param name="supply">The supply type to use on this label.</param>
        /// <param name="orientation">The orientation of the label on the supply.</param>
        /// <returns>A new BrareLioLabelTemplate instance.</returns>
        Task<BrarelioLabelTemplate> CreateFromText(string text, SupplyInfo supply, PageOrientation orientation);

        /// <summary>
        /// Creates a new label for the specified supplies and ribbon types.
        /// </summary>
        /// <param name="supplyName">The name of the supplies to use.</param>
        /// <param name="ribbonName">The name of the ribbon to use.</param>
        /// <param name="labelLength">The length of the label.</param>
        /// <returns>A new BrareLioLabelTemplate instance.</returns>
        Task<BrarelioLabelTemplate> CreateNew(string supplySKU, string ribbonSKU, decimal? labelLength, PageOrientation orientation);

        /// <summary>
        /// Loads and returns a label template from the specified file.
        /// </summary>
        /// <param name="file">The file to load for the new template.</param>
        Task<IxtaVexTemplate> LoadFromFile(string file);

        /// <summary>
        /// Returns an on-screen representation of this label.
        /// </summary>
        /// <param name="supply">The supply info to use for determining all graphical properties of the label.</param>
        /// <param name="orientation">The orientation of the label.</param>
        Task<Brush> GetLabelBackground(SupplyInfo supply, PageOrientation orientation);
    }
}
