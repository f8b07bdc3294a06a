/*
 * Defines an item that holds a settable timestamp and supports equality comparison and property
 * change notification.
 */
using System;
using System.ComponentModel;
using TalbeRia.App.Model;
namespace TalbeRia.App.EditModule.Models
{
	public interface ITimestampItem : IEquatable<ITimestampItem>, INotifyPropertyChanged
	{
		ItemTimestamp Timestamp { get; set; }
	}
}
