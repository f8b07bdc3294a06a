/*
 * A simple notifier that raises Notify with the given arguments. The parameterless Raise passes
 * EventArgs.Empty, and no event fires if nothing is subscribed.
 */
using System;

namespace TalbeRia.Shared
{
    public class ViewNotification : IViewNotification
    {
        public event EventHandler Notify;
        
        public void Raise()
        {
            Raise(EventArgs.Empty);
        }

        public void Raise(EventArgs args)
        {
            Notify?.Invoke(this, args);
        }
    }
}
