namespace TalbeRia.PipeWizard.Models.Ammonia {
    using TalbeRia.Core.Media;

    /// <summary>
    /// Represents an arrow load option.
    /// </summary>
    public class ArrowOption {

        /// <summary>
        /// Gets the arrow geometry.
        /// </summary>
        public Geometry ArrowGeometry { get => _geometry; }
        /// <summary>
        /// Unlike the pipe arrow option, no preview geometry is built here and the geometry is used
        /// as given.
        /// </summary>
        private Geometry _geometry;

        /// <summary>
        /// Gets the aspect ratio.
        /// </summary>
        public double AspectRatio { get => _aspectRatio; }
        /// <summary>
        /// Direction travels with the geometry so the caller knows which way the arrow points
        /// without inspecting the shape.
        /// </summary>
        private ArrowDirection _arrowDirection;

        /// <summary>
        /// Gets the supply Arrow Direction to pass along to the caller.
        /// </summary>
        public ArrowDirection ArrowDirection { get => _arrowDirection; }
        private double _aspectRatio;
        private double _rotationAngle;

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="arrowGeometry">The arrow geometry.</param>
        /// <param name="aspectRatio">The aspect ratio.</param>
        /// <param name="rotationAngle">The rotation angle.</param>
        public ArrowOption(ArrowDirection arrowDirection, Geometry arrowGeometry, double aspectRatio, double rotationAngle) {
            _arrowDirection = arrowDirection;
            _geometry = arrowGeometry;
            _aspectRatio = aspectRatio;
            // The rotation is only stored; applying it is left to whoever loads the arrow onto a
            // label.
            _rotationAngle = rotationAngle;
        }

        /// <summary>
        /// Gets the desired rotation angle in which to show geometry when arrows are loaded on a label.
        /// </summary>
        public double RotationAngle { get => _rotationAngle; }
    }
}
