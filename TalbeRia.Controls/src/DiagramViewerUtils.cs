/*
 * Prints a DiagramViewer through WPF printing. The first Print overload picks a queue, asking
 * through the print dialog when none is given, builds a paginator from that queue's imageable area
 * and can limit it to a page range; the second binds an XPS write to the queue; the third does the
 * work. It switches the viewer into a print state (zoom and surface background cleared, ribbon and
 * supply background recolored, non-printable visuals changed), runs the print action later on the
 * dispatcher, and puts every change back in a finally block. Progress is reported as
 * DiagramMessage values dispatched on the document's graph.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Printing;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Threading;
using TalbeRia.Controls.Diagrams;
using TalbeRia.Controls.Diagrams.Visuals;
using TalbeRia.Core.Diagrams;
using TalbeRia.Core.Diagrams.Messaging;

namespace TalbeRia.Controls
{
    public static class DiagramViewerUtils
    {
        /// <summary>
        /// With no printer given, the print dialog is shown and its queue used; a cancelled dialog
        /// prints nothing.
        /// </summary>
        public static Task Print(this DiagramViewer diagram, string documentName, PrintQueue printer, PrintTicket ticket, PageRange? range = default(PageRange?))
        {
            if (printer == null)
            {
                var printDialog = new System.Windows.Controls.PrintDialog();
                // ShowDialog returns a nullable bool, so both false and null count as a cancelled
                // dialog.
                if (printDialog.ShowDialog() != true)
                {
                    return Task.CompletedTask;
                }

                printer = printDialog.PrintQueue;
            }

            // Pages are cut to the imageable area that the chosen queue reports for the given
            // ticket.
            DocumentPaginator paginator = CreateDocumentPaginator(diagram, printer, ticket);

            if (range.HasValue)
            {
                paginator = new PageRangeDocumentPaginator(paginator, range.Value);
            }

            return Print(diagram, documentName, printer, ticket, paginator);
        }
        /// <summary>
        /// Binds _OnPrint as the print action, so the XPS write to the given queue runs between the
        /// state change and the restore done by the overload below.
        /// </summary>
        public static Task Print(this DiagramViewer diagram, string documentName, PrintQueue printer, PrintTicket ticket, DocumentPaginator paginator)
        {
            return Print(diagram, paginator,
                p => _OnPrint(documentName, printer, ticket, p));
        }
        /// <summary>
        /// The returned task completes when the queued print and restore finish, not when this
        /// method returns. Every print-state change before BeginInvoke happens at once on the
        /// calling thread, which must be the viewer's dispatcher thread for the dependency property
        /// calls to succeed.
        /// </summary>
        public static Task Print(this DiagramViewer diagram, DocumentPaginator paginator, Action<DocumentPaginator> printAction)
        {
            // Without a document, a surface or at least one page, nothing is changed and no
            // message is sent.
            if (diagram.Document == null || diagram.Surface == null || paginator.PageCount <= 0)
            {
                return Task.CompletedTask;
            }

            diagram.Document.Graph.DispatchMessage(new DiagramMessage(DiagramMessage.PreparingForPrintMessageId, "Preparing for print..."));

            // HideValue keeps the binding when one exists, so a bound Zoom is bound again after
            // printing instead of being fixed at its current number.
            var appearedZoom = HideValue(diagram, DiagramViewer.ZoomProperty);
            var appearedSurfaceBackground = HideValue(diagram, DiagramViewer.SurfaceBackgroundProperty);

            // With the local value cleared, null is written as the current value so the surface
            // prints without its background.
            diagram.SetCurrentValue(DiagramViewer.SurfaceBackgroundProperty, null);

            // The graph fields are read before they are overwritten so that the finally block can
            // write back their exact prior values; a missing field is skipped in both places.
            var ribbonField = diagram?.Document.Graph.GetField(CommonFields.RibbonField);
            var supplyBackgroundField = diagram?.Document.Graph.GetField(CommonFields.SupplyBackgroundField);

            var ribbonColor = ribbonField?.Value;
            var supplyBackgroundColor = supplyBackgroundField?.Value;

            if (ribbonField != null)
            {
                ribbonField.Value = System.Drawing.Color.Black;
            }

            if (supplyBackgroundField != null)
            {
                supplyBackgroundField.Value = System.Drawing.Color.White;
            }

            // Visibility changes come back as pairs of element and prior value; only these
            // elements are touched on restore.
            var originalVisibilities = PrepareDocumentForPrint(diagram.Document, true);

            diagram.Document.Graph.DispatchMessage(new DiagramMessage(DiagramMessage.PrintStartedMessageId, "Print stated..."));

            // ApplicationIdle priority runs the action after pending layout and render work, so
            // the paginator sees the print state set above and not the on-screen one.
            return diagram.Dispatcher.BeginInvoke(new Action(() =>
            {
                try
                {
                    printAction(paginator);

                    diagram.Document.Graph.DispatchMessage(new DiagramMessage(DiagramMessage.PrintCompletedMessageId, "Print finished..."));
                }
                finally
                {
                    // Restore happens after printAction returns or throws.
                    foreach (var originalVisibility in originalVisibilities)
                    {
                        // Only the elements PrepareDocumentForPrint changed are reset, so the
                        // visibility of any other element is left as it is now.
                        originalVisibility.Key.Visibility = originalVisibility.Value;
                    }

                    if (ribbonField != null)
                    {
                        ribbonField.Value = ribbonColor;
                    }

                    if (supplyBackgroundField != null)
                    {
                        supplyBackgroundField.Value = supplyBackgroundColor;
                    }

                    // Note: need to call Measure to re-render to the default size

                    diagram.Surface.Measure(Size.Empty);

                    // Note: restore previous values

                    RestoreValue(diagram, DiagramViewer.ZoomProperty, appearedZoom);
                    // Zoom is restored before the surface background; each goes back as a binding
                    // or as a local value, depending on what HideValue captured.
                    RestoreValue(diagram, DiagramViewer.SurfaceBackgroundProperty, appearedSurfaceBackground);

                    diagram.Document.Graph.DispatchMessage(new DiagramMessage(DiagramMessage.StateResoredMessageId, "State restored..."));
                }

            }), DispatcherPriority.ApplicationIdle).Task;
        }
        /// <summary>
        /// Runs on the dispatcher thread; XpsDocumentWriter.Write is synchronous and returns only
        /// after the whole paginator has been written to the queue.
        /// </summary>
        static void _OnPrint(string documentName, PrintQueue printer, PrintTicket ticket, DocumentPaginator paginator)
        {
            // A null name falls back to a fixed description; an empty string is kept as it is.
            var name = documentName ?? "Diagram Document";

            // The ticket is set on the job settings and is also passed to Write.
            printer.CurrentJobSettings.CurrentPrintTicket = ticket;
            printer.CurrentJobSettings.Description = name;

            var xpsd = PrintQueue.CreateXpsDocumentWriter(printer);

            xpsd.Write(paginator, ticket);
        }
        /// <summary>
        /// The Rect uses the imageable area's origin as its position and its extent as its size, so
        /// the margin the printer cannot reach is left out of the area handed to the viewer's own
        /// overload.
        /// </summary>
        public static DocumentPaginator CreateDocumentPaginator(this DiagramViewer diagram, PrintQueue printer, PrintTicket ticket)
        {
            var caps = printer.GetPrintCapabilities(ticket);

            var printableSize = new Rect(
                    caps.PageImageableArea.OriginWidth,
                    caps.PageImageableArea.OriginHeight,
                    caps.PageImageableArea.ExtentWidth,
                    caps.PageImageableArea.ExtentHeight);

            return diagram.CreateDocumentPaginator(printableSize);
        }
        /// <summary>
        /// With hideNotPrintable true, disabled layers are collapsed, and items that are not
        /// printable are collapsed while printable but invisible items are shown; with false,
        /// disabled layers are shown and items follow IsVisible. Only elements whose visibility
        /// actually changes are listed, each with its prior value, so the list undoes exactly these
        /// changes. Each disabled layer must be a WpfDiagramLayer, because the foreach cast throws
        /// otherwise; items that are not IVisualizableDiagramItem are skipped.
        /// </summary>
        public static IReadOnlyList<KeyValuePair<UIElement, Visibility>> PrepareDocumentForPrint(DiagramDocument document, bool hideNotPrintable)
        {
            var result = new List<KeyValuePair<UIElement, Visibility>>();

            foreach (WpfDiagramLayer layer in document.Layers.Where(c => !c.IsEnabled))
            {
                var visibility = ToVisibility(!hideNotPrintable);

                if (layer.Visual.Visibility != visibility)
                {
                    result.Add(new KeyValuePair<UIElement, Visibility>(layer.Visual, layer.Visual.Visibility));
                    layer.Visual.Visibility = visibility;
                }
            }
            // Items that are both printable and visible are filtered out first, so their visuals
            // are never touched in either mode.
            foreach (var item in document.Graph.EnumerateItems().Where(c => !c.IsPrintable || !c.IsVisible).OfType<IVisualizableDiagramItem>())
            {
                var visibility = ToVisibility(hideNotPrintable ? item.IsPrintable : item.IsVisible);

                if (item.Visual.Visibility != visibility)
                {
                    result.Add(new KeyValuePair<UIElement, Visibility>(item.Visual, item.Visual.Visibility));
                    item.Visual.Visibility = visibility;
                }
            }

            return result;
        }
        /// <summary>
        /// Returns the binding if the property is bound, otherwise its effective value, and then
        /// clears the local value so that the property falls back to its default or style value
        /// until RestoreValue runs. An unbound value is later written back as a local value.
        /// </summary>
        static object HideValue(this FrameworkElement @this, DependencyProperty property)
        {
            var bindingExpression = @this.GetBindingExpression(property);

            object appeared = bindingExpression?.ParentBindingBase;

            if (appeared == null)
            {
                appeared = @this.GetValue(property);
            }

            @this.ClearValue(property);

            return appeared;
        }
        static void RestoreValue(this FrameworkElement @this, DependencyProperty property, object appearedValue)
        {
            if (appearedValue is BindingBase appearedBinding)
            {
                @this.SetBinding(property, appearedBinding);
                return;
            }

            @this.SetValue(property, appearedValue);
        }
        internal static Visibility ToVisibility(bool value)
        {
            return value ? Visibility.Visible : Visibility.Collapsed;
        }
    }
}
