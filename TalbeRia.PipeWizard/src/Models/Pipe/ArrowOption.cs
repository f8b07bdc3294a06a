namespace TalbeRia.PipeWizard.Models.Pipe {
    using TalbeRia.Core.Media;
    using Splat;
    using System.Windows.Media;
    
    /// <summary>
    /// Represents an arrow load option.
    /// </summary>
    public class ArrowOption {

        /// <summary>
        /// Gets the arrow geometry.
        /// </summary>
        public TalbeRia.Core.Media.Geometry ArrowGeometry { get => _geometry; }
        /// <summary>
        /// Null when the option carries no arrows; IsEmpty and the preview both key off this field.
        /// </summary>
        private TalbeRia.Core.Media.Geometry _geometry;

        /// <summary>
        /// Gets the arrow geometry preview.
        /// </summary>
        public System.Windows.Media.Geometry ArrowGeometryPreview { get => _previewGeometry; }
        private System.Windows.Media.Geometry _previewGeometry;

        /// <summary>
        /// Gets the aspect ratio.
        /// </summary>
        public double AspectRatio { get => _aspectRatio; }
        private double _aspectRatio;
        private string _name;
        private double _rotationAngle;
        private ArrowPosition _position;

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="arrowGeometry">The arrow geometry.</param>
        /// <param name="aspectRatio">The aspect ratio.</param>
        /// <param name="rotationAngle">The rotation angle.</param>
        public ArrowOption(string name, TalbeRia.Core.Media.Geometry arrowGeometry, double aspectRatio, double rotationAngle, ArrowPosition position) {            
            
            _name = name;
            _geometry = arrowGeometry;
            _aspectRatio = aspectRatio;
            _rotationAngle = rotationAngle;
            _position = position;
            // Runs last because the preview reads the geometry, position and angle set above; it
            // is built once and never refreshed.
            _previewGeometry = loadPreviewGeometry();
        }

        /// <summary>
        /// Gets the geometry name for view binding.
        /// </summary>
        public string Name { get => _name; }

        /// <summary>
        /// Gets the desired rotation angle in which to show geometry when arrows are loaded on a label.
        /// </summary>
        public double RotationAngle { get => _rotationAngle; }

        /// <summary>
        /// Indicates if the set is empty.
        /// </summary>
        public bool IsEmpty { get => (object)_geometry == null; }

        /// <summary>
        /// Gets the arrow position.
        /// </summary>
        public ArrowPosition Position { get => _position; }

        /// <summary>
        /// Updates back data for pipe preview window.
        /// </summary>
        private System.Windows.Media.Geometry loadPreviewGeometry() {
            // An empty option gets no preview, so bindings to ArrowGeometryPreview see null.
            if ((object)_geometry == null)
                return null;

            // Works on a clone so the transforms below never alter the shared geometry held in
            // ArrowGeometry.
            System.Windows.Media.Geometry tempArrow = _geometry.ToNative().Clone();

            // Only the exact Left|Right combination takes this path; a single side keeps the plain
            // arrow.
            if(_position == (ArrowPosition.Left | ArrowPosition.Right)) {
                // Shift is 13% of the arrow's width, so a 100-unit-wide arrow moves 13 units each
                // way.
                var offset = tempArrow.Bounds.Width * 0.13;

                var leftBase = tempArrow;
                tempArrow.Transform = new TranslateTransform(-offset, 0);
                var leftCombine = tempArrow.Clone();

                tempArrow.Transform = new TranslateTransform(offset, 0);
                tempArrow = new CombinedGeometry(GeometryCombineMode.Exclude, leftBase, leftCombine);
                // The excluded shape is pushed right by twice the offset before being joined to
                // the base.
                tempArrow.Transform = new TranslateTransform(offset * 2, 0);
                tempArrow = new CombinedGeometry(leftBase, tempArrow);
            }
            // Setting Transform here replaces any translate left on the top-level geometry, so the
            // rotation is the only transform it keeps.
            if (_rotationAngle != 0)
                tempArrow.Transform = new RotateTransform(_rotationAngle);

            // A frozen geometry is read-only and can be shared across threads.
            if (tempArrow.CanFreeze)
                tempArrow.Freeze();

            return tempArrow;
        }
    }
}
