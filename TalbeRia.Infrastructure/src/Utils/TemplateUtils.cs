/*
 * Turns a label's supply width and length, taken as inches, into a diagram size in pixels at 96
 * per inch, swapping the axes for landscape orientations.
 */
using TalbeRia.Infrastructure.Model;
using TalbeRia.Shared;
using System.Drawing;
using System.Printing;

namespace TalbeRia.Infrastructure.Utils
{
    public static class TemplateUtils
    {
        private const double dpi = 96;

        public static SizeF CalculateDiagramSize(decimal supplyWidth, decimal labelLength, PageOrientation orientation)
        {
            SizeF diagramSize = new SizeF();
            // For example, width 4 and length 6 give 384×576 in portrait and 576×384 in landscape;
            // any other orientation value returns an empty 0×0 size.
            if (orientation == PageOrientation.Landscape || orientation == PageOrientation.ReverseLandscape)
            {
                diagramSize = new SizeF((float)(labelLength * (decimal)dpi), (float)(supplyWidth * (decimal)dpi));
            }
            else if (orientation == PageOrientation.Portrait || orientation == PageOrientation.ReversePortrait)
            {
                diagramSize = new SizeF((float)(supplyWidth * (decimal)dpi), (float)(labelLength * (decimal)dpi));
            }
            return diagramSize;
        }
    }
}
