/*
 * Keeps a label's length matched to the items drawn on it. Attach subscribes to the diagram's
 * manipulation service and to selection changes, and Detach undoes both; the label must be
 * attached before any other call. A change to the selection's items, or FitCanvasContents, takes
 * the combined bounds of all items on enabled layers, turns the far edge along the label's length
 * into a new length, and, if the label accepts it, resizes the diagram surface and raises
 * LengthChanged. While items are moved, CoerceState keeps them from crossing the leading edge.
 */
using System;
using System.Linq;
using System.ComponentModel;
using System.Printing;
using TalbeRia.Core;
using TalbeRia.Core.Diagrams.Base;
using TalbeRia.Core.Diagrams.Services;
using TalbeRia.Infrastructure.Utils;

namespace TalbeRia.Infrastructure.Model
{
    public class LabelLengthExpander : IManipulationServiceListener
    {
        private BrarelioLabelTemplate label;

        public event Action<decimal> LengthChanged;

        public void Attach(BrarelioLabelTemplate label)
        {
            this.label = label;
            label.DiagramDocument.Graph.ManipulationService.Subscribe(this);
            this.label.DiagramDocument.SelectionService.Selection.PropertyChanged += OnSelectionChanged;
        }

        public void Detach()
        {
            this.label.DiagramDocument.Graph.ManipulationService.Unsubscribe(this);
            this.label.DiagramDocument.SelectionService.Selection.PropertyChanged -= OnSelectionChanged;
            // Clearing the label means Attach must be called again before the next fit.
            this.label = null;
        }

        public void FitCanvasContents()
        {
            var itemsBounds = GetAllItemsBounds();

            ChangeLabelLength(itemsBounds);
        }

        private void OnSelectionChanged(object sender, PropertyChangedEventArgs args)
        {
            // Only a change of the selection's item list (raised as "Item[]") triggers a refit;
            // other selection properties are ignored.
            if (args.PropertyName != "Item[]")
            {
                return;
            }

            FitCanvasContents();
        }

        private void ChangeLabelLength(System.Drawing.RectangleF itemsBounds)
        {
            var diagramSize = this.label.DiagramDocument.SurfaceAreaSize;

            var desiredLabelLength = CalculateDesiredLabelLength(itemsBounds, diagramSize);

            // A zero result leaves the label unchanged, and LengthChanged is only raised when
            // TryChangeLength accepts the new value.
            if (desiredLabelLength != 0 && label.TryChangeLength(desiredLabelLength))
            {
                // The surface is recalculated from the label's accepted dimensions so the canvas
                // matches the new length.
                this.label.DiagramDocument.Graph.SurfaceAreaSize = TemplateUtils.CalculateDiagramSize(this.label.ActualWidth, this.label.ActualLength, this.label.Orientation);
                LengthChanged?.Invoke(desiredLabelLength);
            }
        }

        /// <summary>
        /// Landscape labels grow along the x axis and portrait labels along y.
        /// </summary>
        private decimal CalculateDesiredLabelLength(System.Drawing.RectangleF itemsBounds, System.Drawing.SizeF diagramSize)
        {
            double length = 0;
            double difference = 0;

            if (this.label.Orientation == PageOrientation.Landscape)
            {
                difference = (float)itemsBounds.Right - diagramSize.Width;
                // Surface size plus difference equals the items' far edge, so the length follows
                // the contents whether they overflow or fall short.
                length = diagramSize.Width + difference;
            }
            else
            {
                difference = (float)itemsBounds.Bottom - diagramSize.Height;
                length = diagramSize.Height + difference;
            }

            // The edge is divided by 96; for example an items bottom at 384 gives a length of 4.
            return Convert.ToDecimal(length / 96);
        }

        private System.Drawing.RectangleF GetAllItemsBounds()
        {
            // Items on disabled layers do not count toward the length.
            return label.DiagramDocument.Layers.Where(c => c.IsEnabled)
                                                .SelectMany(c => c.Items)
                                                .Select(c => c.Bounds)
                                                .Union();
        }

        /// <summary>
        /// Only the leading edge is constrained: an item past it is moved back to 0 keeping its
        /// size, so bounds at Left -10 with Width 50 become Left 0, Width 50.
        /// </summary>
        DiagramItemState IManipulationServiceListener.CoerceState(DiagramItemState state)
        {
            if (this.label.Orientation == PageOrientation.Landscape)
            {
                if (state.Bounds.Left < 0)
                {
                    return state.Item.UpdateBounds(new System.Drawing.RectangleF(0, state.Bounds.Y, state.Bounds.Width, state.Bounds.Height));
                }
            }
            else if (this.label.Orientation == PageOrientation.Portrait)
            {
                if (state.Bounds.Top < 0)
                {
                    return state.Item.UpdateBounds(new System.Drawing.RectangleF(state.Bounds.X, 0, state.Bounds.Width, state.Bounds.Height));
                }
            }

            return state;
        }
    }
}
