/*
 * Holds one arrow: an integer id, geometry text and an aspect ratio, plus a settable slot for its
 * parsed Geometry.
 */
using TalbeRia.Core.Media;

namespace TalbeRia.PipeWizard.DataAccess.Entities
{
    public class ArrowDTO
    {
        private readonly int _id;
        private readonly string _geometry;
        private readonly float _aspectRatio;
        /// <summary>
        /// Stays null until assigned; the repository parses the geometry text into it once per
        /// arrow right after loading.
        /// </summary>
        private Geometry _geometryCache;

        public ArrowDTO(int id, string geometry, float aspectRatio)
        {
            _id = id;
            _geometry = geometry;
            _aspectRatio = aspectRatio;
        }

        public int Id
        {
            get { return _id; }
        }

        public string Geometry
        {
            get { return _geometry; }
        }

        public float AspectRatio
        {
            get { return _aspectRatio; }
        }

        public Geometry GeometryCache
        {
            get { return _geometryCache; }
            set { _geometryCache = value; }
        }
    }
}
