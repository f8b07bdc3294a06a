/*
 * Treats SupplyColor values as equal when their Name strings match, hashing null names to 0; used
 * to drop duplicate colors.
 */
using System.Collections.Generic;

using TalbeRia.Infrastructure.Model;

namespace TalbeRia.App.ApplicationModule.ViewModels
{
    public class SupplyColorNameComparer: IEqualityComparer<SupplyColor>
    {
        public bool Equals(SupplyColor x, SupplyColor y)
        {
            return x.Name == y.Name;
        }

        public int GetHashCode(SupplyColor obj)
        {
            return obj.Name != null ? obj.Name.GetHashCode() : 0;
        }
    }
}
