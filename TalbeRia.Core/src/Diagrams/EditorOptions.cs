/*
 * Holds two editor settings, SnappingOptions and KeepAspectRatio, as plain read-write properties
 * with no validation; until set they are null and false.
 */
using TalbeRia.Core.Diagrams.Snapping;

namespace TalbeRia.Core.Diagrams
{
    public class EditorOptions
    {
        private SnappingOptions _snappingOptions;
        private bool _keepAspectRatio;

        public SnappingOptions SnappingOptions
        {
            get { return _snappingOptions; }
            set { _snappingOptions = value; }
        }

        public bool KeepAspectRatio
        {
            get { return _keepAspectRatio; }
            set { _keepAspectRatio = value; }
        }
    }
}
