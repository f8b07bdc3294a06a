/*
 * Two option records link an arrow id to how the arrow is drawn: a rotation angle plus either a
 * direction string, or a key and a position string. The id is nullable, and each record keeps a
 * settable Arrow reference that is filled in after construction.
 */
namespace TalbeRia.PipeWizard.DataAccess.Entities
{
    public class AmmoniaArrowOptionDTO
    {
        private readonly int? _arrowID;
        private readonly string _arrowDirection;
        private readonly float _rotationAngle;
        private ArrowDTO _arrow;

        public AmmoniaArrowOptionDTO(int? arrowID, string arrowDirection, float rotationAngle)
        {
            _arrowID = arrowID;
            _arrowDirection = arrowDirection;
            _rotationAngle = rotationAngle;
        }

        public int? ArrowID
        {
            get { return _arrowID; }
        }

        public string ArrowDirection
        {
            get { return _arrowDirection; }
        }

        public float RotationAngle
        {
            get { return _rotationAngle; }
        }

        public ArrowDTO Arrow
        {
            get { return _arrow; }
            set { _arrow = value; }
        }
    }

    public class ArrowOptionDTO
    {
        /// <summary>
        /// A null id means the option has no arrow shape; the repository then passes null geometry
        /// and an aspect ratio of zero to the model.
        /// </summary>
        private readonly int? _arrowID;
        private readonly string _key;
        private readonly float _rotationAngle;
        /// <summary>
        /// Position must spell an ArrowPosition member name exactly, because the repository passes
        /// it to Enum.Parse, which throws on any other text.
        /// </summary>
        private readonly string _position;
        private ArrowDTO _arrow;

        public ArrowOptionDTO(int? arrowID, string key, float rotationAngle, string position)
        {
            _arrowID = arrowID;
            _key = key;
            _rotationAngle = rotationAngle;
            _position = position;
        }

        public int? ArrowID
        {
            get { return _arrowID; }
        }

        public string Key
        {
            get { return _key; }
        }

        public float RotationAngle
        {
            get { return _rotationAngle; }
        }

        public string Position
        {
            get { return _position; }
        }

        public ArrowDTO Arrow
        {
            get { return _arrow; }
            set { _arrow = value; }
        }
    }
}
