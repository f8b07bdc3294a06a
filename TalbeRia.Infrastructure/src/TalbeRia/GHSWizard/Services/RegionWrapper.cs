/*
 * Looks up a Prism region by name on first use and caches it, so later calls return that region
 * whatever manager is passed.
 */
using Prism.Regions;

namespace TalbeRia.GHSWizard.Services
{
    public class RegionWrapper
    {
        private IRegion _region;
        private string _regionName;

        public RegionWrapper(string regionName)
        {
            _regionName = regionName;
        }

        public IRegion GetRegion(IRegionManager manager)
        {
            if (_region == null)
            {
                _region = manager.Regions[_regionName];
            }

            return _region;
        }
    }
}
