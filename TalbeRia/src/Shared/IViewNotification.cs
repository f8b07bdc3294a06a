using System;

namespace TalbeRia.Shared
{
    /// <summary>
    /// Lets a view model tell its view to act: the view listens to Notify, for example through an
    /// event trigger running an InvokeMethodAction.
    /// </summary>
    public interface IViewNotification
    {
        event EventHandler Notify;

        void Raise();

        void Raise(EventArgs args);
    }
}
