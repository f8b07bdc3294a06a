using System;
using System.Threading.Tasks;
using TalbeRia.Infrastructure.Updates;

namespace TalbeRia.Infrastructure
{
    /// <summary>
    /// Defines a service that looks for updates to the application, downloads and installs them.
    /// </summary>
    public interface IUpdateService
    {
        /// <summary>
        /// Gets the current state of the update service.
        /// </summary>
        UpdateServiceStatus Status { get; }

        /// <summary>
        /// Gets the currently selected update channel.
        /// </summary>
        IUpdateChannel Channel { get; }

        /// <summary>
        /// Occurs when the status of the service has changed.
        /// </summary>
        event Action<UpdateServiceStatus> StatusChanged;

        /// <summary>
        /// Gets all the updates that had been detected in the most recent call.
        /// </summary>
        /// <value>The available updates.</value>
        Update[] AvailableUpdates { get; }

        /// <summary>
        /// Gets or sets a value indicating whether to auto download updates.
        /// </summary>
        bool AutoDownloadUpdates { get; set; }

        /// <summary>
        /// Gets a list of all registered <see cref="IUpdateChecker" /> instances.
        /// </summary>
        System.Collections.Generic.IReadOnlyCollection<IUpdateChecker> UpdateCheckers { get; }

        /// <summary>
        /// Occurs when the service has found updates for the program.
        /// </summary>
        event Action<Update[]> UpdatesAvailable;

        /// <summary>
        /// Occurs when the service has started downloading the updates.
        /// </summary>
        event Action<Update[]> DownloadingUpdates;

        /// <summary>
        /// Occurs when the updates have been downloaded.
        /// </summary>
        event Action<Update[]> UpdatesDownloaded;

        /// <summary>
        /// Occurs when the download progress in percents has changed.
        /// </summary>
        event Action<int> UpdatesDownloadProgressChanged;

        /// <summary>
        /// Checks for updates based on the current channel.
        /// </summary>
        Task<Update[]> CheckForUpdates();

        /// <summary>
        /// Downloads the specified updates.
        /// </summary>
        /// <param name="updates">The updates to download.</param>
        Task<Update[]> DownloadUpdates(Update[] updates);

        /// <summary>
        /// Performs the specified updates and restarts the program, if required.
        /// </summary>
        /// <param name="updates">The updates to perform.</param>
        void InstallUpdates(Update[] updates);

        /// <summary>
        /// Gets the currently available updates for the specified product without actually checking again.
        /// </summary>
        /// <returns>A set of updates or <c>null</c>.</returns>
        Update[] GetAvailableUpdates(Product product);

        /// <summary>
        /// Registers the specified update checker with the service.
        /// </summary>
        /// <param name="checker">The checker to register.</param>
        void RegisterUpdateChecker(IUpdateChecker checker);

        /// <summary>
        /// Removes the specified checked from the service.
        /// </summary>
        /// <param name="checker">The checker to remove.</param>
        void UnregisterUpdateChecker(IUpdateChecker checker);

        /// <summary>
        /// Switches to the specified update channel and clears all currently available updates.
        /// </summary>
        /// <param name="channel">The channel to switch to.</param>
        void SwitchChannel(IUpdateChannel channel);
    }

    /// <summary>
    /// Describes the status of an updateservice at the time of inspection.
    /// </summary>
    public enum UpdateServiceStatus
    {
        /// <summary>
        /// The service is not busy.
        /// </summary>
        Idle,

        /// <summary>
        /// The service is checking for updates.
        /// </summary>
        Checking,

        /// <summary>
        /// The service is downloading updates.
        /// </summary>
        Downloading,

        /// <summary>
        /// The service is installing the available updates and might be about to restart the application.
        /// </summary>
        Installing
    }
}
