using System.Threading.Tasks;
using TalbeRia.GHSWizard.Models;
using TalbeRia.Infrastructure.Model;

namespace TalbeRia.GHSWizard.Services
{
    /// <summary>
    ///     Label service based on GHS content.
    /// </summary>
    public interface IxtaVexService
    {
        #region Methods

        /// <summary>
        ///     Creates a template from supply and product.
        /// </summary>
        /// <param name="supply">The ghs supply.</param>
        /// <param name="product">The product.</param>
        /// <returns>The created template with properties filled according ghs content and product.</returns>
        Task<BrarelioLabelTemplate> CreateLabelTemplate(GhsSupply supply, Product product);

        #endregion Methods
    }
}
