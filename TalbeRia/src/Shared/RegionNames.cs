/*
 * Holds the region name that views and the region manager share, so that both refer to the same
 * region.
 */
namespace TalbeRia.Shared
{
    public static class RegionNames
    {
        public static readonly string MainRegion = "MainRegion";
    }
}
