/*
 * Pairs a navigation target URI with the region wrapper that shows it; both are fixed at
 * construction.
 */
using System;

namespace TalbeRia.GHSWizard.Services
{
    public class ViewWrapper
    {
        public Uri View { get; private set; }
        public RegionWrapper Region { get; private set; }

        public ViewWrapper(Uri view, RegionWrapper region)
        {
            View = view;
            Region = region;
        }
    }
}
