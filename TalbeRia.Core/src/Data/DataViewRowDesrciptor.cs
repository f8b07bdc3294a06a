/*
 * Type descriptor that reports a fixed, pre-built property collection shared by all rows of one
 * DataView.
 */
using System.ComponentModel;

namespace TalbeRia.Core.Data
{
    public class DataViewRowDesrciptor : CustomTypeDescriptor
    {
        PropertyDescriptorCollection properties;

        public DataViewRowDesrciptor(PropertyDescriptorCollection pdc)
        {
            this.properties = pdc;
        }

        public override PropertyDescriptorCollection GetProperties()
        {
            return this.properties;
        }
    }
}
