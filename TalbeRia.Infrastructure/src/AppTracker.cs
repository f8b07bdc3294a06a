using GoogleAnalyticsTracker.Simple;

using TalbeRia.Infrastructure.Events;
using TalbeRia.Infrastructure.Model;

using MSINet;

using Prism.Events;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;

namespace TalbeRia.Infrastructure
{
    /// <summary>
    /// Provides application analytics.
    /// </summary>
    public class AppTracker : IAppTracker
    {
        /// <summary>
        /// Enumerating installed products is started on a background thread at construction so
        /// tracking calls await it instead of blocking.
        /// </summary>
        private Task<InstalledProduct> _installedProductTask;
        private Version _appVersion;
        private SimpleTracker _tracker;

        /// <summary>
        /// Gets whether tracking is enabled or can be enabled.
        /// </summary>
        public bool IsEnabled { get; private set; }

        /// <summary>
        /// Constructs a new instance.
        /// </summary>
        public AppTracker(IAppSettingsService appSettingsService, IEventAggregator eventAggregator)
        {
            // SingleOrDefault throws if more than one product has this name; the exception
            // surfaces when the task is awaited.
            _installedProductTask = Task.Run(() => InstalledProduct.EnumerateInstalledProducts().SingleOrDefault(c => c.ProductName == "TalbeRia"));
            _appVersion = Assembly.GetExecutingAssembly().GetName().Version;

            // The initial state comes from the stored settings and later follows update events.
            IsEnabled = appSettingsService.GetSettings().IsDiagnosticsEnabled;
            eventAggregator.GetEvent<ApplicationSettingsUpdatedEvent>().Subscribe(OnApplicationSettingsUpdated);

            if (IsEnabled)
            {
                CreateTracker();
            }
        }

        /// <summary>
        /// Submits Screen View tracking asynchronously.
        /// </summary>
        /// <param name="screenName"></param>
        public Task<bool> TrackScreenView(string screenName) => TrackScreenView(screenName, null);

        /// <summary>
        /// Submits Screen View tracking asynchronously.
        /// </summary>
        /// <param name="screenName"></param>
        /// <param name="customDimensions"></param>
        public async Task<bool> TrackScreenView(string screenName, params KeyValuePair<int, string>[] customDimensions)
        {
            // Returns false without sending anything when the user has not allowed diagnostics.
            if (IsEnabled == false)
            {
                return false;
            }

            // An empty array gives a null dictionary, the same as passing none.
            IDictionary<int, string> cd = customDimensions != null ? ToDictionary(customDimensions) : null;

            // The first screen view may wait until product enumeration finishes.
            var installedProduct = await _installedProductTask;

            // A null installed product sends a null value in its place.
            var result = await _tracker.TrackScreenviewAsync(
                "UA-XXXXXXXXX-X",
                "pony.cs",
                _appVersion.ToString(),
                installedProduct?.ToString(),
                screenName,
                cd);

            return result.Success;
        }

        /// <summary>
        /// Submits Event tracking asynchronously.
        /// </summary>
        /// <param name="category">Typically the object that was interacted with. For example 'ExportButton'.</param>
        /// <param name="action">Typically the type of interaction. For example 'click'.</param>
        /// <param name="label">Useful for categorizing events.</param>
        public Task<bool> TrackEvent(string category, string action, string label)
            => TrackEvent(category, action, label, null);

        /// <summary>
        /// Submits Event tracking asynchronously.
        /// </summary>
        /// <param name="category">Typically the object that was interacted with. For example 'ExportButton'.</param>
        /// <param name="action">Typically the type of interaction. For example 'click'.</param>
        /// <param name="label">Useful for categorizing events.</param>
        /// <param name="customDimensions"></param>
        public async Task<bool> TrackEvent(string category, string action, string label, params KeyValuePair<int, string>[] customDimensions)
        {
            if (IsEnabled == false)
            {
                return false;
            }

            IDictionary<int, string> cd = customDimensions != null ? ToDictionary(customDimensions) : null;

            // Every event is sent with a value of 1.
            var result = await _tracker.TrackEventAsync(category, action, label, cd, 1);
            return result.Success;
        }

        private static IDictionary<int, string> ToDictionary(KeyValuePair<int, string>[] items)
        {
            IDictionary<int, string> dictionary = null;

            if (items != null && items.Length > 0)
            {
                dictionary = new Dictionary<int, string>(items.Length);

                foreach (var item in items)
                {
                    // A repeated dimension index throws from Add.
                    dictionary.Add(item);
                }
            }

            return dictionary;
        }

        private void OnApplicationSettingsUpdated(IApplicationSettings settings)
        {
            // The old value is kept so the tracker is only created or disposed when the setting
            // actually flips.
            var isEnabled = IsEnabled;
            IsEnabled = settings.IsDiagnosticsEnabled;

            // Enabling creates a tracker once; disabling disposes it and clears the field so a
            // later enable builds a fresh one.
            if (IsEnabled && isEnabled != IsEnabled && _tracker == null)
            {
                CreateTracker();
            }
            else if (!IsEnabled && isEnabled != IsEnabled && _tracker != null)
            {
                _tracker.Dispose();
                _tracker = null;
            }
        }

        /// <summary>
        /// The environment describes the operating system platform and version for the tracker.
        /// </summary>
        private void CreateTracker()
        {
            var tracker = new SimpleTrackerEnvironment(
                Environment.OSVersion.Platform.ToString(),
                Environment.OSVersion.Version.ToString(),
                Environment.OSVersion.VersionString);

            _tracker = new SimpleTracker(
                "UA-XXXXXXXXX-X",
                tracker);
        }
    }
}
