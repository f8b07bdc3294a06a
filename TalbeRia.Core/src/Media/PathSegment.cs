using System.Globalization;

namespace TalbeRia.Core.Media
{
    /// <summary>
    /// An abstract class that represents Segment for the PathFigure class.
    /// </summary>
    public abstract class PathSegment
    {
        public abstract string ToString(CultureInfo culture);

        public bool IsStroked
        {
            get { return this.isStroked; }
            set { this.isStroked = value; }
        }

        #region Private members

        /// <summary>
        /// Segments are not stroked unless IsStroked is set.
        /// </summary>
        private bool isStroked = false;

        #endregion
    }
}
