/*
 * Pairs a material key with two integer color ids, foreground and background, which the repository
 * resolves into colors through the printer management service.
 */
namespace TalbeRia.PipeWizard.DataAccess.Entities
{
    public class MaterialColorDTO
    {
        /// <summary>
        /// The key also forms a resource name with the prefix MaterialColor_.
        /// </summary>
        private readonly string _key;
        private readonly int _foreColorID;
        private readonly int _backColorID;

        public MaterialColorDTO(string key, int foreColorID, int backColorID)
        {
            _key = key;
            _foreColorID = foreColorID;
            _backColorID = backColorID;
        }

        public string Key
        {
            get { return _key; }
        }

        public int ForeColorID
        {
            get { return _foreColorID; }
        }

        public int BackColorID
        {
            get { return _backColorID; }
        }
    }
}
