// Stand-in for MSINet, which lists the products the Windows Installer has installed. The
// program is not installed through Windows Installer on this machine, so the list is empty:
// callers fall back to their own version and to no stock library.
using System;
using System.Collections.Generic;
using System.Linq;

namespace MSINet
{
    public class InstalledProduct
    {
        private InstalledProduct()
        {
        }

        public string ProductName { get; private set; }

        public Version Version { get; private set; }

        public string InstallLocation { get; private set; }

        public DateTime InstallDate { get; private set; }

        public Guid GUID { get; private set; }

        /// <summary>The products installed on this machine: none.</summary>
        public static IEnumerable<InstalledProduct> EnumerateInstalledProducts()
        {
            return Enumerable.Empty<InstalledProduct>();
        }

        public override string ToString()
        {
            return $"{ProductName} {Version} {GUID:B}";
        }
    }
}
