using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Media;
using TalbeRia.Infrastructure.Model;

namespace TalbeRia.Infrastructure
{
    /// <summary>
    /// Service that discovers printers and can perform common operations.
    /// </summary>
    public interface IPrinterManagementService
    {
        /// <summary>
        /// Occurs when the supplies where changed due to a refresh or some other change.
        /// </summary>
        event Action<IPrinterManagementService, EntityChange<SupplyInfo>> SuppliesChanged;

        /// <summary>
        /// Checks all printers and returns a list of those that could
        /// be found and that are supported.
        /// </summary>
        Task<IReadOnlyCollection<IxtaVexSuitePrinter>> CheckForPrinters();

        /// <summary>
        /// Returns the printers that were found with the last call to
        /// <see cref="CheckForPrinters"/>.
        /// </summary>
        IReadOnlyCollection<IxtaVexSuitePrinter> AvailablePrinters { get; }

        /// <summary>
        /// Returns the available supply categories.
        /// </summary>
        /// <returns></returns>
        Task<IReadOnlyCollection<SupplyCategory>> GetAvailableSupplyCategories();

        /// <summary>
        /// Returns the available ribbon types.
        /// </summary>
        /// <returns></returns>
        Task<IReadOnlyCollection<RibbonInfo>> GetAvailableRibbons();

        /// <summary>
        /// Returns the available symbols.
        /// </summary>
        /// <returns></returns>
        Task<IReadOnlyCollection<DatabaseSymbolInfo>> GetAvailableSymbols();

        /// <summary>
        /// Returns a list of all available colors.
        /// </summary>
        /// <returns></returns>
        Task<IReadOnlyCollection<SupplyColor>> GetAvailableColors();

        /// <summary>
        /// Returns the graphic of the specified supply.
        /// </summary>
        /// <param name="id">The database id of the supply.</param>
        Task<ImageSource> FindSupplyGraphic(int id);

        /// <summary>
        /// Returns information about the symbol with the specified
        /// id.
        /// </summary>
        /// <param name="id">The symbol's id.</param>
        Task<DatabaseSymbolInfo> GetSymbolById(int id);

        /// <summary>
        /// Returns information about the supplies with the specified
        /// SKU number.
        /// </summary>
        /// <param name="sku"></param>
        Task<SupplyInfo> FindSupplyInfo(string sku);

        /// <summary>
        /// Returns information about the ribbon with the specified
        /// SKU number.
        /// </summary>
        /// <param name="sku"></param>
        Task<RibbonInfo> FindRibbonInfo(string sku);

        /// <summary>
        /// Returns the supply orientation configuration with the
        /// specified id.
        /// </summary>
        /// <param name="id">The id of the orientation.</param>
        Task<SupplyOrientation> GetOrientationById(int id);

        /// <summary>
        /// Returns a supply color with the specified id.
        /// </summary>
        /// <param name="id">The id of the color.</param>
        Task<SupplyColor> GetColorById(int id);

        /// <summary>
        /// Saves the specified supplies information and returns
        /// information about the change that happened.
        /// </summary>
        /// <param name="entity">The changed supply information.</param>
        /// <param name="supplyGraphic">An optional supply graphic to apply.</param>
        /// <returns></returns>
        Task<EntityChange<SupplyInfo>> StoreSupply(SupplyInfo entity, byte[] supplyGraphic = null);
    }
}
