// Stand-in for Telerik UI for WPF: RadDropDownButton and DependencyObjectExtensions
// (Telerik.Windows.Controls). The button is a plain stand-in: it brings no template, so it has
// no popup to open.
using System.Windows;
using System.Windows.Controls;

namespace Telerik.Windows.Controls
{
	public class RadDropDownButton : Button
	{
		public bool IsOpen { get; set; }
	}

	public static class DependencyObjectExtensions
	{
		/// <summary>
		/// True when the property has a value of the object's own, not a default or inherited one.
		/// </summary>
		public static bool IsLocalValueSet(this DependencyObject target, DependencyProperty property)
		{
			return target.ReadLocalValue(property) != DependencyProperty.UnsetValue;
		}
	}
}
