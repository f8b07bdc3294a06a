using System.Printing;
using TalbeRia.Infrastructure.Model;

namespace TalbeRia.Infrastructure
{
    /// <summary>
    /// Defines a type that converts labels in the old .tac format to the new .brarelio format.
    /// </summary>
    public interface ITemplateConvertor
    {
        /// <summary>
        /// Converts the specified template and returns the converted label.
        /// </summary>
        /// <param name="template">The template that should be converted.</param>
        /// <param name="supply">The supply type that was suggested for this label.</param>
        BrarelioLabelTemplate ConvertTemplate(TacLabelTemplate template, SupplyInfo supply, RibbonInfo ribbon, PageOrientation orientation);

        /// <summary>
        /// Gets the supply SKU that most likely was meant for this label.
        /// </summary>
        /// <param name="template">The template to be converted.</param>
        SupplyInfo SuggestSupply(TacLabelTemplate template);
    }
}
