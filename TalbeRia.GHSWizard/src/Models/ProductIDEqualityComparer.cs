using System;
using System.Collections.Generic;

using TalbeRia.GHSWizard.DataAccess;

namespace TalbeRia.GHSWizard.Models
{
    /// <summary>
    /// Products count as equal when their IDs match.
    /// </summary>
    public class ProductIDEqualityComparer : IEqualityComparer<Product>
    {
        public bool Equals(Product x, Product y)
        {
            //Check whether any of the compared objects is null.
            if (Object.ReferenceEquals(x, null) || Object.ReferenceEquals(y, null))
            {
                // A null on either side is never equal, even null against null.
                return false;
            }
                
            //Check whether the products' IDs are equal.
            return (x.ID == y.ID); 
        }

        public int GetHashCode(Product obj)
        {
            // Throws on a null product.
            return obj.ID.GetHashCode();
        }
    }
}
