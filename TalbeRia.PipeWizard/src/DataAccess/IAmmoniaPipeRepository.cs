using TalbeRia.PipeWizard.Models.Ammonia;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace TalbeRia.PipeWizard.DataAccess
{
    /// <summary>
    /// Supplies the ammonia wizard's option lists. Every member is asynchronous and returns a
    /// read-only collection, so callers await the lists and never add to or remove from them.
    /// </summary>
    public interface IAmmoniaPipeRepository
    {
        /// <summary>
        /// Retrieve a collection of <see cref="ArrowOption"/> instances.
        /// </summary>
        /// <returns>A collection of <see cref="ArrowOption"/> instances.</returns>
        Task<IReadOnlyCollection<ArrowOption>> GetArrowOptions();

        /// <summary>
        /// Retrieve a collection of <see cref="AmmoniaComponent"/> instances.
        /// </summary>
        /// <returns>A collection of <see cref="AmmoniaComponent"/> instances.</returns>
        Task<IReadOnlyCollection<AmmoniaComponent>> GetAmmoniaComponents();

        /// <summary>
        /// Retrieve a collection of <see cref="LabelSpecification"/> instances.
        /// </summary>
        /// <returns>A collection of <see cref="LabelSpecification"/> instances.</returns>
        Task<IReadOnlyCollection<LabelSpecification>> GetLabelSpecifications();
    }
}
