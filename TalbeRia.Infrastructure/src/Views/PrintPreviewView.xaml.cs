/*
 * Code-behind of the print preview. On Windows versions 6.2 and above it attaches a toast that
 * reacts to the view model's print-job notification, and it prints the shown diagram when a print
 * is requested.
 */
using TalbeRia.Shared;
using Prism.Interactivity.InteractionRequest;
using System;
using System.Windows;
using System.Windows.Data;
using System.Windows.Interactivity;

namespace TalbeRia.Infrastructure.Views
{
	public partial class PrintPreviewView : TalbeRia.Controls.HeaderedView
	{
		public static Version Windows8Version = new Version(6, 2);

		public PrintPreviewView()
		{
			InitializeComponent();
			if (Environment.OSVersion.Version >= Windows8Version)
			{
				var trigger = new InteractionRequestTrigger();
				// The trigger's source is bound to the view model's PrintJobSentNotification, so a
				// toast tells that the print job was sent.
				BindingOperations.SetBinding(trigger, EventTriggerBase.SourceObjectProperty, new Binding("PrintJobSentNotification"));
				trigger.Actions.Add(new ToastAction() { DisplayTime = TimeSpan.FromSeconds(10) });

				Interaction.GetTriggers(this).Add(trigger);
			}
		}

		private void OnPrintRequested(object sender, EventArgs e)
		{
			// Other event argument types are ignored, and the print result is reported back
			// through PrintCalled.
			if (e is PrintEventArgs printEventArgs)
			{
				var success = TalbeRia.Controls.DiagramViewerUtils.Print(
					diagram,
					printEventArgs.DocumentName,
					printEventArgs.Printer.Printer,
					printEventArgs.Ticket,
					printEventArgs.PageRange);

				printEventArgs.PrintCalled(success);
			}
		}

		private void RangeTextBox_LostFocus(object sender, RoutedEventArgs e)
		{
			// Commits the range edit when the box loses focus, so the bound value is updated.
			filterElement.BindingGroup.CommitEdit();
		}
	}
}
