/*
 * Forwards each change of the region context's value to the view model's Context, passing null
 * when the value is not a printer settings context.
 */
using Prism.Regions;
using System.Windows.Controls;

namespace TalbeRia.Infrastructure.Views
{
	public partial class PrinterSettingsView : UserControl
	{
		public PrinterSettingsView()
		{
			InitializeComponent();

			RegionContext.GetObservableContext(this).PropertyChanged += (sender, e) =>
			{
				if (e.PropertyName == "Value")
				{
					var context = (Prism.Common.ObservableObject<object>)sender;
					(DataContext as ViewModels.PrinterSettingsViewModel).Context = context.Value as Model.IPrinterSettingsContext;
				}
			};
		}
	}
}
