/*
 * Hosts one editor element as the only visual child of an adorner placed over an owner element.
 * The VisualCollection makes the editor a child of the adorner, the count and indexer overrides
 * expose it to WPF, and arranging stretches it over the whole adorned area.
 */
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;

namespace TalbeRia.Controls.Diagrams.Visuals.Adorners
{
    public class EditAdorner : Adorner
    {                                
        private VisualCollection children;
        private UIElement editor;

        public EditAdorner(UIElement owner, UIElement editor) : base(owner)
        {
            children = new VisualCollection(this);
            children.Add(editor);
            this.editor = editor;
        }

        protected override int VisualChildrenCount => children.Count;

        protected override Visual GetVisualChild(int index) => children[index];

        protected override Size ArrangeOverride(Size arrangeBounds)
        {
            // The editor gets exactly the size the adorner is arranged to.
            editor.Arrange(new Rect(arrangeBounds));
            return arrangeBounds;
        }
    }
}
