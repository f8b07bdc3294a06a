/*
 * Exposes one DataViewColumn as a read-only string property of a row, so that property-based
 * binding can read a row's cell by column.
 */
using System;
using System.ComponentModel;

namespace TalbeRia.Core.Data
{
    public partial class DataColumnPropertyDescriptor : PropertyDescriptor
    {
        /// <summary>
        /// The column whose cell GetValue reads from each row.
        /// </summary>
        private DataViewColumn column;
        public override Type ComponentType => typeof(string);

        public override bool IsReadOnly => true;

        public override Type PropertyType => typeof(string);

        public override bool CanResetValue(object component)
        {
            return false;
        }

        public override bool ShouldSerializeValue(object component)
        {
            return true;
        }

        public override void ResetValue(object component)
        {
        }

        /// <summary>
        /// SetValue and ResetValue do nothing, which matches IsReadOnly being true and
        /// CanResetValue being false.
        /// </summary>
        public override void SetValue(object component, object value)
        {
        }

        /// <summary>
        /// The component is cast to DataViewRow and read through its column indexer, which returns
        /// an empty string when the column index lies past the row's data.
        /// </summary>
        public override object GetValue(object component)
        {
            var row = component as DataViewRow;
            return row[column];
        }
    }
}
