using IQToolkit;
using TalbeRia.GHSWizard.DataAccess.Entities;

namespace TalbeRia.GHSWizard.DataAccess
{
    /// <summary>
    ///     Defines a subset of the <see cref="IGhsDb" /> excluding eagerly loading properties, which
    ///     are not related to the product.
    /// </summary>
    public interface IProductDb
    {
        #region Properties

        /// <summary>
        /// Only product related tables are exposed here, so queries through this interface avoid
        /// eagerly loading unrelated GHS metadata.
        /// </summary>
        IEntityTable<ProductDTO> Products { get; }

        IEntityTable<ProductHazardCategoryDTO> ProductHazardCategories { get; }

        IEntityTable<ProductHazardStatementDTO> ProductHazardStatements { get; }

        IEntityTable<ProductPrecautionaryStatementDTO> ProductPrecautionaryStatements { get; }

        IEntityTable<SupplierDTO> Suppliers { get; }
        /// <summary>
        /// Holds per product additional texts for precautionary statements, matching the sequence
        /// the localization provider returns.
        /// </summary>
        IEntityTable<ProductPrecautionaryStatementTextDTO> ProductPrecautionaryStatementTexts { get; }

        #endregion Properties
    }
}
