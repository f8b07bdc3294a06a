/*
 * Immutable description of one persisted list: its name, which PersistanceService uses as the
 * lookup key, and how many entries its recent and popular views keep.
 */
namespace TalbeRia.App.EditModule
{
    public class PersistanceCategory
    {
        private string _name;

        private int _maxRecentCount;

        private int _maxPopularCount;

        public PersistanceCategory(string name, int maxRecentCount, int maxPopularCount)
        {
            _name = name;
            _maxRecentCount = maxRecentCount;
            _maxPopularCount = maxPopularCount;
        }

        public string Name => _name;

        public int MaxRecentCount => _maxRecentCount;

        public int MaxPopularCount => _maxPopularCount;


    }
}
