/*
 * Draws a 16×16 warning icon in the bottom-right corner of the adorned element to show that its
 * text overflows. The icon is built once in the constructor as a frozen drawing, and it is only
 * positioned and drawn on each render.
 */
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;

namespace TalbeRia.Controls.Diagrams.Visuals.Telerik;

/// <summary>
/// Adorner used for indicating that the text in the adorned element is overflowed.
/// </summary>
public class OverflowIndicatoAdorner : Adorner
{
    private readonly DrawingGroup indicatorIcon;
    private readonly Size size;

    public OverflowIndicatoAdorner(UIElement adornedElement)
        : base(adornedElement)
    {
        var fillBrush = new SolidColorBrush(Color.FromRgb(185, 1, 0));
        // Freezing makes the brush immutable, so it can be kept and reused without change
        // tracking.
        fillBrush.Freeze();

        size = new Size(16, 16);
        indicatorIcon = new DrawingGroup();
        using (var dc = indicatorIcon.Append())
        {
            // A white square behind the glyph keeps the icon readable over any content beneath it.
            dc.DrawRectangle(Brushes.White, null, new Rect(size));
            dc.DrawGeometry(fillBrush, null, Geometry.Parse(TalbeRia.Controls.Resources.Localization.TxtWarningIconSvg));
        }

        // Freezing the finished drawing lets every render reuse it unchanged.
        indicatorIcon.Freeze();
    }

    protected override void OnRender(DrawingContext drawingContext)
    {
        base.OnRender(drawingContext);
        
        // The offset puts the icon's corner on the adorner's bottom-right corner; for example, a
        // render size of 100×40 gives an offset of (84, 24).
        var transform = new TranslateTransform(RenderSize.Width - size.Width, RenderSize.Height - size.Height);
        drawingContext.PushTransform(transform);
        drawingContext.DrawDrawing(indicatorIcon);
        drawingContext.Pop();
    }
}
