/*
 * One-way WPF value converter that maps a diagram item to the localized ribbon label for its kind.
 * It tests the item against the item interfaces in a fixed order and returns the first matching
 * resource string.
 */
using TalbeRia.App.Properties;
using TalbeRia.Core.Diagrams.Base;
using TalbeRia.Core.Diagrams;
using System;
using System.Globalization;
using System.Windows.Data;

namespace TalbeRia.App.EditModule
{
    public class DiagramItemNameConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Order matters: the first matching interface wins, so an item implementing several of
            // them, such as both curved and plain scalable text, gets the label of the earlier
            // check.
            if (value is IGeometryDiagramItem)
            {
                return Resources.RibbonView_Insert_Shape;
            }
            if (value is IScalableCurvedTextDiagramItem)
            {
                return Resources.RibbonView_Insert_Scalable_Curved;
            }
            if (value is IScalableTextDiagramItem)
            {
                return Resources.RibbonView_Insert_Scalable;
            }
            if (value is IParagraphDiagramItem)
            {
                return Resources.RibbonView_Insert_Paragraph;
            }
            if (value is ISymbolDiagramItem)
            {
                return Resources.RibbonView_Insert_Symbol;
            }
            if (value is IImageDiagramItem)
            {
                return Resources.RibbonView_Insert_Picture;
            }
            if (value is IBarcodeDiagramItem)
            {
                return Resources.RibbonView_Insert_Barcode;
            }
            // Null and unrecognized items yield null rather than a label.
            return null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
