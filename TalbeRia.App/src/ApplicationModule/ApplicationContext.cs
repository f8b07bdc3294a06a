/*
 * Holds the application-wide admin flag and announces each change through the Prism event
 * aggregator, so subscribers to AdminModeChanged receive the new value as the event payload.
 */
using Prism.Events;

namespace TalbeRia.App.ApplicationModule
{
    public class ApplicationContext
    {
        private bool _isAdmin;
        private IEventAggregator _eventAggregator;

        public ApplicationContext(IEventAggregator eventAggregator)
        {
            this._eventAggregator = eventAggregator;
        }

        public bool AdminMode => this._isAdmin;

        public void SetAdminMode(bool mode)
        {
            this._isAdmin = mode;
            this._eventAggregator.GetEvent<AdminModeChanged>().Publish(this._isAdmin);
        }
    }

    public class AdminModeChanged : PubSubEvent<bool>
    {

    }
}
