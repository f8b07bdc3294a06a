using System;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Text;
using System.Globalization;

namespace TalbeRia.Core.Media
{
    /// <summary>
    /// This class is based on System.Windows.Media.PathGeometry.
    /// Represents "path data" in the format defined by the Scalable Vector Graphics (SVG)
    /// http://www.w3.org/TR/SVG/paths.html#PathData.
    /// </summary>
    public class PathGeometry : Geometry
    {
        private Collection<PathFigure> figures;
        
        public PathGeometry()
        {
            this.figures = new Collection<PathFigure>();
        }

        public Collection<PathFigure> Figures
        {
            get { return this.figures; }
        }

        /// <summary>
        /// Figures are separated by single spaces, and each figure starts with its own "M".
        /// </summary>
        public override string ToString(CultureInfo culture)
        {
            StringBuilder pathData = new StringBuilder();

            for (int i = 0; i < this.figures.Count; i++)
            {
                // Append a figure.
                pathData.Append(this.figures[i].ToString(culture));

                // Separate figures by a space.
                if (i != this.figures.Count-1)
                {
                    pathData.Append(' ');
                }
            }

            return pathData.ToString();
        }

        public static PathGeometry Parse(string geomString, CultureInfo culture)
        {
            PathGeometry geometry = new PathGeometry();

            // Separate figures; each figure is parsed with its own leading M.
            foreach (string figureString in geomString.Split(new char[] { 'M', 'm' },
                StringSplitOptions.RemoveEmptyEntries))
            {
                geometry.Figures.Add(PathFigure.Parse("M" + figureString.Trim(), culture));
            }
            return geometry;
        }
    }
}
