/*
 * Code-behind for the editing view that hosts the diagram and its two rulers. The constructor adds
 * font-size shortcuts to the view's shortcut-key behavior and, on newer systems, a toast for sent
 * print jobs. The event handlers forward print requests to the diagram and tie the rulers to the
 * diagram's inner scroll viewer. A callout handler zooms the diagram to fit after layout and then
 * lets the requester continue.
 */
using System;
using System.Windows.Controls;
using System.Windows;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Threading;
using TalbeRia.Controls;
using TalbeRia.Controls.Diagrams;
using TalbeRia.Controls.Diagrams.Visuals;
using TalbeRia.Infrastructure;
using TalbeRia.Shared;
using log4net;
using Unity;
using System.Diagnostics.CodeAnalysis;
using System.Windows.Interactivity;
using TalbeRia.Infrastructure.Commands;
using Prism.Interactivity.InteractionRequest;
using Prism.Logging;
using Prism.Regions;
using Prism.Unity;
using Telerik.Windows;
using Telerik.Windows.Controls;
using EditingCommands = System.Windows.Documents.EditingCommands;

namespace TalbeRia.App.EditModule.Views
{
    /// <summary>
    /// Interaction logic for EditView.xaml
    /// </summary>
    public partial class EditView : UserControl
    {
        public EditView()
        {
            InitializeComponent();

            // Takes the first attached behavior as the shortcut-key behavior and extends its
            // bindings.
            var registerKeys = Interaction.GetBehaviors(this)[0] as RegisterAppShortcutKeysBehavior;
            // The existing bindings are copied into a new collection, the two shortcuts are added,
            // and the whole collection is assigned back through the InputBindings property.
            var bindings = new InputBindingCollection(registerKeys.InputBindings);
            // Ctrl with the OEM 6 and OEM 4 keys (] and [ on a US layout) raise and lower the font
            // size. CommandTarget routes these commands to the diagram instead of to whatever
            // element has focus.
            bindings.Add(new KeyBinding(EditingCommands.IncreaseFontSize, Key.Oem6, ModifierKeys.Control) {CommandTarget = diagram});
            bindings.Add(new KeyBinding(EditingCommands.DecreaseFontSize, Key.Oem4, ModifierKeys.Control) { CommandTarget = diagram });
            registerKeys.InputBindings = bindings;

            // The toast trigger is added only from Windows 8 on; on older systems a sent print job
            // raises no toast.
            if (Environment.OSVersion.Version >= Bootstrapper.Windows8Version)
            {
                var tableEventTrigger = new InteractionRequestTrigger();
                // The trigger fires on the data context's PrintJobSentNotification request and
                // shows a toast for ten seconds.
                BindingOperations.SetBinding(tableEventTrigger, EventTriggerBase.SourceObjectProperty, new Binding(@"PrintJobSentNotification"));
                tableEventTrigger.Actions.Add(new ToastAction { DisplayTime = TimeSpan.FromSeconds(10) });
                Interaction.GetTriggers(this).Add(tableEventTrigger);
            }
        }

        private void OnPrintUsingPrintTicket(object sender, EventArgs e)
        {
            var args = e as PrintEventArgs;
            if (args == null) return;
            // Event args of any other type are ignored. Otherwise the result of diagram.Print is
            // handed back through PrintCalled.
            args.PrintCalled(diagram.Print(args.DocumentName, args.Printer.Printer,args.Ticket, args.PageRange));
        }

        /// <summary>
        /// The rulers measure what the scroll viewer of the diagram's template shows: the zoomed
        /// surface and how far it is scrolled.
        /// </summary>
        private void OnDiagramLoaded(object sender, RoutedEventArgs e)
        {
            // If the template is not applied or has no PART_ScrollViewer, the method returns and
            // the rulers stay unbound.
            if (!(diagram.Template?.FindName("PART_ScrollViewer", diagram) is ScrollViewer scrollViewer)) return;
            horizontalRuler.SetBinding(DiagramRuler.ExtentWidthProperty, new Binding(nameof(ScrollViewer.ExtentWidth)) { Source = scrollViewer });
            horizontalRuler.SetBinding(DiagramRuler.OffsetProperty, new Binding(nameof(ScrollViewer.HorizontalOffset)) { Source = scrollViewer });
            verticalRuler.SetBinding(DiagramRuler.ExtentHeightProperty, new Binding(nameof(ScrollViewer.ExtentHeight)) { Source = scrollViewer });
            verticalRuler.SetBinding(DiagramRuler.OffsetProperty, new Binding(nameof(ScrollViewer.VerticalOffset)) { Source = scrollViewer });
        }

        /// <summary>
        /// Clicking a tab item selects it.
        /// </summary>
        private void OnItemEditingComplete(object sender, MouseButtonEventArgs e)
        {
            var item = sender as TabItem;
            if (item != null)
                item.IsSelected = true;
        }

        private void OnShowCallout(object sender, EventArgs e)
        {
            var args = e as Prism.Interactivity.InteractionRequest.InteractionRequestedEventArgs;

            // Queuing at Loaded priority delays the zoom until pending layout has run, so the fit
            // is computed from measured sizes.
            Dispatcher.BeginInvoke(new Action(
                () =>
                {
                    // The zoom is applied only when the result is finite and positive. An
                    // infinite, NaN, zero or negative result leaves the current zoom unchanged,
                    // but the callback below still runs.
                    var zoom = diagram.CalculateZoomToFit(0.85);
                    if (!double.IsInfinity(zoom) && !double.IsNaN(zoom) && zoom > 0)
                        DiagramCommands.ZoomCommand.Execute(zoom, diagram);
                    //Tell the callout view model that we can move on to other notification views
                    // ReSharper disable once PossibleNullReferenceException
                    args.Callback();

                }), DispatcherPriority.Loaded);
        }

    }
}
