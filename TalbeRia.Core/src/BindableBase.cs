/*
 * Base class for bindable objects. Each SetProperty overload writes the new value only when
 * object.Equals says it differs from the stored one, then raises PropertyChanged with the calling
 * member's name. A derived property setter therefore needs one call, and it gets back whether
 * anything changed.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace TalbeRia.Core
{
	public class BindableBase : INotifyPropertyChanged
	{
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Runs changedCallback with the old and new values after storage is updated but before
        /// PropertyChanged fires, so handlers see any effects of the callback. Equal values return
        /// false with no callback and no event.
        /// </summary>
        protected virtual bool SetProperty<T>(ref T storage, T value, Action<T, T> changedCallback, [CallerMemberName]string propertyName = null)
        {
            if (object.Equals(storage, value)) return false;
            T oldValue = storage;
            storage = value;
            if(changedCallback != null)
                changedCallback(oldValue, value);
            this.NotifyPropertyChanged(propertyName);
            return true;
        }

        protected virtual bool SetProperty<T>(ref T storage, T value, [CallerMemberName]string propertyName = null)
        {
            if (object.Equals(storage, value)) return false;
            storage = value;
            this.NotifyPropertyChanged(propertyName);
            return true;
        }

        protected void NotifyPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] String propertyName = "")
        {
            // Leaving out the null check would make raising the event throw when no handler is
            // attached.
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
	}
}
