/*
 * Abstract base for shapes that are serialized as culture-aware text, with a static factory that
 * picks the concrete parser from the first character.
 */
namespace TalbeRia.Core.Media
{
    public abstract class Geometry
    {
        public abstract string ToString(System.Globalization.CultureInfo culture);

        /// <summary>
        /// Returns null for null or empty input. 'E', 'L' and 'R' go to the ellipse, line and
        /// rectangle parsers, and any other first character goes to the path parser.
        /// </summary>
        public static Geometry CreateGeometryFromString(string geomString, System.Globalization.CultureInfo culture)
        {
            if (string.IsNullOrEmpty(geomString)) return null;

            switch (geomString[0])
            {
                case 'E':
                    return EllipseGeometry.Parse(geomString, culture);
                case 'L':
                    return LineGeometry.Parse(geomString, culture);
                case 'R':
                    return RectangleGeometry.Parse(geomString, culture);
                default:
                    return PathGeometry.Parse(geomString, culture);
            }
        }
    }
}
