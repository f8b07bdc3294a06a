/*
 * Holds an ordered list of DataViewRow objects plus the column set, and raises CollectionChanged
 * so bound views can refresh. Setting Columns builds one DataColumnPropertyDescriptor per column
 * and wraps them in a single DataViewRowDesrciptor. DataViewTypeDescriptionProvider hands out that
 * descriptor for every row of this view, so each row exposes the columns as properties. Columns
 * should therefore be set before any row is described.
 */
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;

namespace TalbeRia.Core.Data
{
    public class DataView : IEnumerable, INotifyCollectionChanged
    {
        // List of columns
        DataViewColumn[] columns;
        // List of rows
        List<DataViewRow> rows;
        DataViewRowDesrciptor rowDescriptor;

        public DataView()
        {
            this.rows = new List<DataViewRow>();
        }

        public DataView(int capacity)
        {
            this.rows = new List<DataViewRow>(capacity);
        }

        public DataViewColumn[] Columns
        {
            get
            {
                return columns;
            }
            set
            {
                columns = value;
                // The descriptor is rebuilt on each assignment; a null value makes Select throw
                // ArgumentNullException.
                var properties = value.Select(c => new DataColumnPropertyDescriptor(c)).ToArray();
                var propertyDescriptors = new PropertyDescriptorCollection(properties);
                rowDescriptor = new DataViewRowDesrciptor(propertyDescriptors);
            }
        }

        public IList<DataViewRow> Rows
        {
            get
            {
                return rows;
            }
        }

        public DataViewRow NewRow()
        {
            // The new row's index is the row count before it is added, e.g. a view holding 3 rows
            // gives the new row index 3.
            var item = new DataViewRow(this, rows.Count);
            rows.Add(item);
            return item;
        }

        public void Add(DataViewRow row)
        {
            rows.Add(row);
            CollectionChanged?.Invoke(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, row));
        }

        public void AddRange(List<DataViewRow> rows)
        {
            this.rows.AddRange(rows);
            // The whole added list is reported as the changed items in one Add notification.
            CollectionChanged?.Invoke(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, rows));
        }

        public void Clear()
        {
            // Each row is detached by clearing its DataView before the list is emptied.
            foreach (var row in rows)
            {
                row.DataView = null;
            }
            rows.Clear();
            // Reset is raised because every row was removed at once.
            CollectionChanged?.Invoke(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }

        public IEnumerator GetEnumerator()
        {
            return rows.GetEnumerator();
        }

        public event NotifyCollectionChangedEventHandler CollectionChanged;

        public DataViewRowDesrciptor GetRowDescriptor()
        {
            return rowDescriptor;
        }
    }
}
