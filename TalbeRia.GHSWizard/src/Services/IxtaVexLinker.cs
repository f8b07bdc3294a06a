using System.Threading.Tasks;
using TalbeRia.GHSWizard.Models;
using TalbeRia.Infrastructure.Model;

namespace TalbeRia.GHSWizard.Services
{
    /// <summary>
    /// Provides methods to link labels with products by updating stored templates.
    /// </summary>
    public interface IxtaVexLinker
    {
        /// <summary>
        /// Links a label to a product by setting it's properties according the product and storing it in the database.
        /// </summary>
        /// <param name="label">The label.</param>
        /// <param name="product">The product.</param>
        /// <returns>An async task.</returns>
        Task LinkLabelToProduct(BrarelioLabelTemplate label, Product product);
    }
}
