using System;
using System.Drawing;
using System.Windows;
using System.Windows.Media;
using TalbeRia.App.Model;
using TalbeRia.App.Shared;
using TalbeRia.Core.Diagrams;
using TalbeRia.Core.Media;
using Splat;
using Geometry = System.Windows.Media.Geometry;

namespace TalbeRia.App.EditModule.Models
{
    /// <summary>
    /// A named shape template with a preferred size. The native WPF geometry is built only the
    /// first time it is read.
    /// </summary>
    public class GeometryInfo
    {
        private string _name;

        private SizeF _size;

        private bool _hasFill;

        private Core.Media.Geometry _coreGeometry;

        private Lazy<Geometry> _geometry;

        /// <summary>
        /// Size in pixels; at 96 pixels per inch, 96 by 48 is one inch by half an inch.
        /// </summary>
        private static SizeF _defaultSize = new SizeF(96, 48);

        public GeometryInfo(string name, Core.Media.Geometry geometry, SizeF size, bool hasFill)
        {
            _name = name;
            _coreGeometry = geometry;
            _size = size;
            _hasFill = hasFill;
            // The conversion runs once and its result is cached, so it is not repeated for each
            // list item that shows the shape.
            _geometry = new Lazy<Geometry>(() => _coreGeometry.ToNative());
        }

        /// <summary>
        /// A shape from the application configuration; its geometry is read in the invariant
        /// culture, a shape with no size gets the default size, and one that does not say it is
        /// filled is not.
        /// </summary>
        public GeometryInfo(GeometryConfigurationElement element)
            : this(element.Name,
                   Core.Media.Geometry.CreateGeometryFromString(element.Geometry, System.Globalization.CultureInfo.InvariantCulture),
                   element.Size.HasValue ? element.Size.Value.FromNative() : _defaultSize,
                   element.HasFill ?? false)
        {
        }

        public string Name => _name;

        public Core.Media.Geometry CoreGeometry => _coreGeometry;

        public SizeF PrefferedSize => _size;

        public Geometry Geometry => _geometry.Value;

        public bool HasFill => _hasFill;
    }
}
