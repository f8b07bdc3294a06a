/*
 * Supplies type descriptions for DataViewRow. A row instance gets the row descriptor of the
 * DataView it belongs to, so its properties are that view's columns.
 */
using System;
using System.ComponentModel;

namespace TalbeRia.Core.Data
{
    public class DataViewTypeDescriptionProvider : TypeDescriptionProvider
    {
        public override ICustomTypeDescriptor GetTypeDescriptor(Type objectType, object instance)
        {
            var viewRow = instance as DataViewRow;
            if (viewRow == null)
            {
                // Non-row instances get the base provider's description.
                return base.GetTypeDescriptor(objectType, instance);
            }
            // A row whose DataView is null, as after DataView.Clear, throws NullReferenceException
            // here.
            return viewRow.DataView.GetRowDescriptor();
        }
    }
}
