using System.Collections.Generic;
using System.Threading.Tasks;

namespace TalbeRia.Infrastructure
{
    /// <summary>
    /// Interface for a class that tracks and logs and analyzes how the application is used.
    /// </summary>
    public interface IAppTracker
    {
        /// <summary>
        /// Gets whether the tracker is enabled.
        /// </summary>
        bool IsEnabled { get; }

        /// <summary>
        /// Sends a notice that the specified screen is being used.
        /// </summary>
        /// <param name="screenName">The name of the screen.</param>
        Task<bool> TrackScreenView(string screenName);

        /// <summary>
        /// Sends a notice that the specified screen is being used.
        /// </summary>
        /// <param name="screenName">The name of the screen.</param>
        /// <param name="customDimensions">The custom dimensions sent alongside the tracker notice.</param>
        Task<bool> TrackScreenView(string screenName, params KeyValuePair<int, string>[] customDimensions);

        /// <summary>
        /// Sends a notice that the specified event is playing out.
        /// </summary>
        /// <param name="category">The event's category.</param>
        /// <param name="action">The event's action.</param>
        /// <param name="label">The event's label.</param>
        Task<bool> TrackEvent(string category, string action, string label);

        /// <summary>
        /// Sends a notice that the specified event is playing out.
        /// </summary>
        /// <param name="category">The event's category.</param>
        /// <param name="action">The event's action.</param>
        /// <param name="label">The event's label.</param>
        /// <param name="customDimensions">The custom dimensions sent alongside the notice.</param>
        Task<bool> TrackEvent(string category, string action, string label, params KeyValuePair<int, string>[] customDimensions);
    }
}
