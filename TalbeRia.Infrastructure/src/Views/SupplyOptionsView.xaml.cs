/*
 * Uses the region context's value as the data context, first at construction and again whenever
 * that value changes.
 */
using Prism.Common;
using Prism.Regions;
using System.Windows;
using System.Windows.Controls;

namespace TalbeRia.Infrastructure.Views
{
	public partial class SupplyOptionsView
	{
		public SupplyOptionsView()
		{
			InitializeComponent();

			var context = RegionContext.GetObservableContext(this);
			DataContext = context.Value;

			context.PropertyChanged += (sender, e) =>
			{
				if (e.PropertyName == "Value")
				{
					var valueContext = (ObservableObject<object>)sender;
					DataContext = valueContext.Value;
				}
			};
		}
	}
}
