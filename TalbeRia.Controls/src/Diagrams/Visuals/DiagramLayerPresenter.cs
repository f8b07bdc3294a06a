/*
 * Shows one diagram layer as an items control whose items are the visuals of the layer's diagram
 * items, with the layer itself as the data context.
 */
using TalbeRia.Core.Diagrams.Base;
using TalbeRia.Core.Diagrams.Collections;

namespace TalbeRia.Controls.Diagrams.Visuals
{
    using System.Windows;

    public class DiagramLayerPresenter : LogicalItemsControl
    {
        public DiagramLayerPresenter(IDiagramLayer layer)
        {
            DataContext = layer;
            Layer = layer;
            // Each layer item is mapped to its own visual; where that visual is a
            // FrameworkElement, the item becomes its data context.
            ItemsSource = new ObservableCollectionProxy<IDiagramItem, UIElement>(layer.Items, item =>
            {
                var fe = item as IVisualizableDiagramItem;

                if (fe.Visual is FrameworkElement)
                {
                    (fe.Visual as FrameworkElement).DataContext = item;
                }

                return fe.Visual;
            });
        }

        public IDiagramLayer Layer { get; private set; }
    }
}
