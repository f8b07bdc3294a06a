using System.Threading.Tasks;
using TalbeRia.GHSWizard.DataAccess;

namespace TalbeRia.GHSWizard.Models
{
    /// <summary>
    ///     Defines an entity, which provides translatable content for the current language.
    /// </summary>
    public interface IGhsLocalizable
    {
        #region Properties

        /// <summary>
        ///     Gets the current language.
        /// </summary>
        Language CurrentLanguage { get; }

        /// <summary>
        /// Gets or sets the localization provider to use.
        /// </summary>
        IGhsLocalizationProvider LocalizationProvider { get; set; }

        #endregion Properties

        #region Methods

        /// <summary>
        ///     Sets the current language and translates all texts if necessary.
        /// </summary>
        /// <param name="language">The current language.</param>
        /// <returns>A task for the async operation, when input is null or empty the task will contain null.</returns>
        Task SetCurrentLanguage(Language language);

        #endregion Methods
    }
}
