/*
 * Declares one GetLocalizedContent overload per GHS model type, each taking a language and that
 * model and asynchronously returning the matching text type; the compiler picks the overload from
 * the static type of the second argument.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using TalbeRia.GHSWizard.Models;

namespace TalbeRia.GHSWizard.DataAccess
{
    /// <summary>
    ///     Provides localized content for ghs attributes.
    /// </summary>
    public interface IGhsLocalizationProvider
    {
        #region Methods

        Task<HazardStatementText> GetLocalizedContent(Language language, HazardStatement hazardStatement);

        Task<PrecautionaryStatementText> GetLocalizedContent(Language language, PrecautionaryStatement precautionaryStatement);

        /// <summary>
        /// Unlike the other overloads, a product precautionary statement yields a collection of
        /// additional precautionary texts rather than a single text object.
        /// </summary>
        Task<IEnumerable<AdditionalPrecautionaryStatementText>> GetLocalizedContent(Language language,
                                                                                    ProductPrecautionaryStatement productPrecautionaryStatement);

        Task<HazardClassText> GetLocalizedContent(Language language, HazardClass hazardClass);

        Task<HazardCategoryText> GetLocalizedContent(Language language, HazardCategory hazardCategory);

        Task<SignalWordText> GetLocalizedContent(Language language, SignalWord signalWord);

        #endregion Methods
    }
}
