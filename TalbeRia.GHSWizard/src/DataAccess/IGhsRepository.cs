using System.Collections.Generic;
using System.Threading.Tasks;
using TalbeRia.GHSWizard.Models;
using TalbeRia.Infrastructure.Model;

namespace TalbeRia.GHSWizard.DataAccess
{
    /// <summary>
    ///     Repository for GHSWizard contents. According to ghs, suppliers, products and
    ///     meta information about languages, hazard statements and precautionary statements are
    ///     provided at the repository.
    /// </summary>
    public interface IGhsRepository
    {
        #region Events

        /// <summary>
        ///     Notifies about changes of product entities by sending the repository itself and containing change.
        /// </summary>
        event System.Action<IGhsRepository, EntityChange<Product>> ProductsChanged;

        /// <summary>
        ///     Notifies about changes of supplier entities by sending the repository itself and containing change.
        /// </summary>
        event System.Action<IGhsRepository, EntityChange<Supplier>> SuppliersChanged;

        #endregion Events

        #region Methods

        /// <summary>
        ///     Returns all supported languages.
        /// </summary>
        /// <returns>All available languages.</returns>
        Task<IReadOnlyCollection<Language>> GetLanguages();

        /// <summary>
        ///     Returns all suppliers.
        /// </summary>
        /// <returns>All available suppliers.</returns>
        Task<IReadOnlyCollection<Supplier>> GetSuppliers();

        /// <summary>
        /// Returns all supply.
        /// </summary>
        /// <returns>All available supply.</returns>
        Task<IReadOnlyCollection<GhsSupply>> GetSupply();

        /// <summary>
        ///     Returns all pictograms.
        /// </summary>
        /// <returns>All available pictograms.</returns>
        Task<IReadOnlyCollection<Pictogram>> GetPictograms();

        /// <summary>
        ///     Returns all used hazard statements.
        /// </summary>
        /// <returns>All available hazard statements.</returns>
        Task<IReadOnlyCollection<HazardStatement>> GetHazardStatements();

        /// <summary>
        ///     Returns all supported precautionary statements.
        /// </summary>
        /// <returns>All available precautionary statements.</returns>
        Task<IReadOnlyCollection<PrecautionaryStatement>> GetPrecautionaryStatements();

        /// <summary>
        ///     Returns all supported hazard categories.
        /// </summary>
        /// <returns>All available hazard categories.</returns>
        Task<IReadOnlyCollection<HazardCategory>> GetHazardCategories();

        /// <summary>
        ///     Gets a product by it's id.
        /// </summary>
        /// <param name="id">The product id.</param>
        /// <returns>A product.</returns>
        Task<Product> GetProductById(int id);

        /// <summary>
        ///     Gets products related to the specified CAS number.
        /// </summary>
        /// <param name="casNumber">The cas number.</param>
        Task<IReadOnlyCollection<FoundProduct>> FindProducts(string casNumber);

        /// <summary>
        ///     Stores a product in the database.
        /// </summary>
        /// <param name="entity">The product.</param>
        /// <returns>
        ///     An entity change object including the old and new product.
        ///     If the entity was not found in the database or input entity is <c>null</c>, then the old product will be
        ///     <c>null</c>.
        /// </returns>
        Task<EntityChange<Product>> StoreProduct(Product entity);

        /// <summary>
        ///     Deletes a product from the database.
        /// </summary>
        /// <param name="entity">The product.</param>
        /// <returns>A value indicating whether the entity was found in the database or not.</returns>
        Task<bool> DeleteProduct(Product entity);

        /// <summary>
        ///     Stores a supplier in the database.
        /// </summary>
        /// <param name="entity">The supplier.</param>
        /// <returns>
        ///     An entity change object including the old and new supplier.
        ///     If the entity was not found in the database or input entity is <c>null</c> or input Id was 0,
        ///     then the old supplier will be <c>null</c>.
        /// </returns>
        Task<EntityChange<Supplier>> StoreSupplier(Supplier entity);

        /// <summary>
        ///     Deletes a supplier from the database.
        /// </summary>
        /// <param name="entity">The supplier.</param>
        /// <returns>A value indicating whether the entity was found in the database or not.</returns>
        Task<bool> DeleteSupplier(Supplier entity);

        #endregion Methods
    }
}
