using System;
using System.Threading.Tasks;

namespace TalbeRia.Infrastructure.Updates
{
    /// <summary>
    /// Represents an update channel the program can use to get its updates.
    /// </summary>
    public interface IUpdateChannel
    {
        /// <summary>
        /// Gets the name of the update channel.
        /// </summary>
        string Name { get; }

        /// <summary>
        /// Called by the update service to start checking for updates.
        /// </summary>
        Task<Update[]> CheckForUpdates();

        /// <summary>
        /// Called by the update service to download the specified update files
        /// and store them in a suitable location.
        /// </summary>
        /// <param name="updates">The updates to download.</param>
        /// <param name="progress">A progress indicator to indicate the progress.</param>
        Task<Update[]> DownloadUpdates(Update[] updates, IProgress<int> progress);
    }
}
