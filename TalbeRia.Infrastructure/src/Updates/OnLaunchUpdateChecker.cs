/*
 * Runs an update check when the application publishes its started event through the Prism event
 * aggregator. Register saves the service and subscribes to AppStartedEvent, and Unregister clears
 * the service and unsubscribes. The handler calls CheckForUpdates on whatever service is stored
 * when the event arrives.
 */
using TalbeRia.Infrastructure.Events;
using TalbeRia.Infrastructure;
using Prism.Events;
using System;

namespace TalbeRia.Infrastructure.Updates
{
    public sealed class OnLaunchUpdateChecker : IUpdateChecker
    {
        private IEventAggregator _eventAggregator;
        private IUpdateService _service = null;

        public OnLaunchUpdateChecker(IEventAggregator eventAggregator)
        {
            this._eventAggregator = eventAggregator;
        }

        // IUpdateChecker
        public IUpdateService Service
        {
            get { return this._service; }
            // Only Register and Unregister change the service, so outside code can read it but not
            // replace it.
            private set { this._service = value; }
        }
        
        public string Description
        {
            get
            {
                return Resources.OnLaunchUpdateChecker.Description;
            }
        }

        public void Register(IUpdateService service)
        {
            this.Service = service;
            this._eventAggregator.GetEvent<AppStartedEvent>().Subscribe(OnAppStarted);
        }

        public void Unregister()
        {
            this.Service = null;
            this._eventAggregator.GetEvent<AppStartedEvent>().Unsubscribe(OnAppStarted);
        }

        private void OnAppStarted(EventArgs args)
        {
            this.Service.CheckForUpdates();
        }

        /// <summary>
        /// Equality ignores state: any two instances of this type compare equal, while null or an
        /// object of another type does not.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj == null || this.GetType() != obj.GetType())
            {
                return false;
            }

            return true;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
    }
}
