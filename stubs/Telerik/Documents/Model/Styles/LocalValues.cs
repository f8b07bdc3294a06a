// Stand-in for Telerik UI for WPF: the formatting values set on one document element or style.
// A value not set here is read from what the element or style is based on; a change is reported
// as a change of the document's content.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace Telerik.Windows.Documents.Model.Styles
{
	internal class LocalValues
	{
		private readonly Dictionary<string, object> _values = new Dictionary<string, object>();
		private readonly DocumentElement _owner;
		private readonly Func<LocalValues> _basedOn;

		internal LocalValues(DocumentElement owner, Func<LocalValues> basedOn)
		{
			_owner = owner;
			_basedOn = basedOn;
		}

		internal T Get<T>(T fallback, [CallerMemberName] string name = null)
		{
			if (_values.TryGetValue(name, out var value))
				return (T) value;

			var basedOn = _basedOn();
			return basedOn != null ? basedOn.Get(fallback, name) : fallback;
		}

		/// <summary>
		/// Null unsets the value, so that it is read from what this is based on again.
		/// </summary>
		internal void Set(object value, [CallerMemberName] string name = null)
		{
			if (value == null)
				_values.Remove(name);
			else
				_values[name] = value;

			_owner.Document?.OnContentChanged();
		}

		internal Dictionary<string, object> Snapshot()
		{
			return new Dictionary<string, object>(_values);
		}

		internal void Restore(Dictionary<string, object> values)
		{
			_values.Clear();
			foreach (var pair in values)
				_values.Add(pair.Key, pair.Value);

			_owner.Document?.OnContentChanged();
		}
	}
}
