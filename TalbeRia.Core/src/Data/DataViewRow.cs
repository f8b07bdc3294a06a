/*
 * A row of string cells belonging to a DataView. The class-level TypeDescriptionProvider lets
 * TypeDescriptor describe each row using its view's column properties. Cells are supplied as a
 * whole array through SetData, and the indexer reads them by column Index.
 */
using System.Collections;
using System.ComponentModel;

namespace TalbeRia.Core.Data
{
    [TypeDescriptionProvider(typeof(DataViewTypeDescriptionProvider))]
	public class DataViewRow : IEnumerable
    {
        string[] data;
        DataView dataView;
        int index;

        public DataViewRow(DataView dataView, int rowIndex)
        {
            this.dataView = dataView;
            this.index = rowIndex;
        }

        public DataView DataView
        {
            get
            {
                return dataView;
            }
            internal set
            {
                dataView = value;
            }
        }

        public long Index
        {
            get { return this.index; }
        }

        public string this[DataViewColumn column]
        {
            get
            {
                // An index past the end yields an empty string, e.g. a 3-cell row read for column
                // index 5. SetData must have been called first, or data is null.
                if (column.Index >= data.Length)
                {
                    return string.Empty;
                }

                return data[column.Index];
            }
        }

        /// <summary>
        /// Stores the given array reference itself rather than a copy.
        /// </summary>
        public void SetData(string[] data)
        {
            this.data = data;
        }

        System.Collections.IEnumerator IEnumerable.GetEnumerator()
        {
            return this.data.GetEnumerator();
        }
    }
}
