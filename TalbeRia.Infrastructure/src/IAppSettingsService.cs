using TalbeRia.Infrastructure.Model;

namespace TalbeRia.Infrastructure
{
    /// <summary>
    /// Interface for classes that handle the storage and retrieval of application settings.
    /// </summary>
    public interface IAppSettingsService
    {
        /// <summary>
        /// Returns the application settings.
        /// </summary>
        IApplicationSettings GetSettings();

        /// <summary>
        /// Overwrites the settings.
        /// </summary>
        /// <param name="settings">The new settings.</param>
        void UpdateSettings(IApplicationSettings settings);
    }
}
