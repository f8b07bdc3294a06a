// Stand-in for GoogleAnalyticsTracker, the client that posts screen views and events to an
// online analytics service. Nothing is sent from here: every call completes at once and
// reports that nothing was tracked.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace GoogleAnalyticsTracker.Simple
{
    public class SimpleTrackerEnvironment
    {
        public SimpleTrackerEnvironment(string osPlatform, string osVersion, string osVersionString)
        {
            OsPlatform = osPlatform;
            OsVersion = osVersion;
            OsVersionString = osVersionString;
        }

        public string OsPlatform { get; }

        public string OsVersion { get; }

        public string OsVersionString { get; }
    }

    public class TrackingResult
    {
        public bool Success { get; set; }
    }

    public class SimpleTracker : IDisposable
    {
        public SimpleTracker(string trackingAccount, SimpleTrackerEnvironment environment)
        {
            TrackingAccount = trackingAccount;
            Environment = environment;
        }

        public string TrackingAccount { get; }

        public SimpleTrackerEnvironment Environment { get; }

        /// <summary>
        /// The arguments, custom dimensions included, are ignored in this stub; the library sends
        /// them to the analytics service with the hit.
        /// </summary>
        public Task<TrackingResult> TrackScreenviewAsync(string appName, string appId, string appVersion, string appInstallerId,
            string screenName, IDictionary<int, string> customDimensions)
        {
            return Task.FromResult(new TrackingResult { Success = false });
        }

        public Task<TrackingResult> TrackEventAsync(string category, string action, string label,
            IDictionary<int, string> customDimensions, long value)
        {
            return Task.FromResult(new TrackingResult { Success = false });
        }

        public void Dispose()
        {
        }
    }
}
