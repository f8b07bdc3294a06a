/*
 * Triggers an update check on the registered service each time the system reports that a network
 * has become available. Register stores the service and hooks the event, and Unregister undoes
 * both, so Register must come first.
 */
using TalbeRia.Infrastructure;
using System.Net.NetworkInformation;

namespace TalbeRia.Infrastructure.Updates
{
    public sealed class NetworkAvailableUpdateChecker : IUpdateChecker
    {
        private IUpdateService _service = null;
        public IUpdateService Service
        {
            get { return this._service; }
            set { this._service = value; }
        }

        public string Description
        {
            get
            {
                return Resources.NetworkAvailableUpdateChecker.Description;
            }
        }

        public void Register(IUpdateService service)
        {
            this.Service = service;
            // NetworkChange is static, so this handler keeps the instance reachable until
            // Unregister, and calling Register twice attaches it twice.
            NetworkChange.NetworkAvailabilityChanged += OnNetworkAvailabilityChanged;
        }

        public void Unregister()
        {
            NetworkChange.NetworkAvailabilityChanged -= OnNetworkAvailabilityChanged;
            this.Service = null;
        }

        private void OnNetworkAvailabilityChanged(object sender, NetworkAvailabilityEventArgs e)
        {
            // Loss-of-network notifications are ignored; only a change to available starts a
            // check.
            if (!e.IsAvailable)
            {
                return;
            }

            this.Service.CheckForUpdates();
        }
    }
}
