using TalbeRia.PipeWizard.Models.Pipe;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace TalbeRia.PipeWizard.DataAccess
{
    /// <summary>
    /// Supplies the general pipe wizard's option lists. Its ArrowOption and LabelSpecification come
    /// from the Pipe models namespace, which is a separate namespace from the ammonia ones of the
    /// same name.
    /// </summary>
    public interface IPipeRepository
    {
        /// <summary>
        /// Retrieve a collection of <see cref="ArrowOption"/> instances.
        /// </summary>
        /// <returns>A collection of <see cref="ArrowOption"/> instances.</returns>
        Task<IReadOnlyCollection<ArrowOption>> GetArrowOptions();

        /// <summary>
        /// Retrieve a collection of <see cref="MaterialColor"/> instances.
        /// </summary>
        /// <returns>A collection of <see cref="MaterialColor"/> instances.</returns>
        Task<IReadOnlyCollection<MaterialColor>> GetMaterialColors();

        /// <summary>
        /// Retrieve a collection of <see cref="LabelSpecification"/> instances.
        /// </summary>
        /// <returns>A collection of <see cref="LabelSpecification"/> instances.</returns>
        Task<IReadOnlyCollection<LabelSpecification>> GetLabelSpecifications();
    }
}
