// Stand-in for the KBCsv library's records: a record is a list of string values; a data record
// can carry the header record that names its values.
using System;
using System.Collections;
using System.Collections.Generic;

namespace KBCsv
{
    public abstract class RecordBase : IEnumerable<string>
    {
        private readonly List<string> values;

        protected RecordBase(IEnumerable<string> values)
        {
            this.values = new List<string>(values ?? new string[0]);
        }

        public int Count => this.values.Count;

        internal string this[int index] => this.values[index];

        public void Add(string value)
        {
            this.values.Add(value);
        }

        public IEnumerator<string> GetEnumerator()
        {
            return this.values.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return this.GetEnumerator();
        }
    }

    /// <summary>The column names of a CSV file; each name must be unique.</summary>
    public sealed class HeaderRecord : RecordBase
    {
        private readonly Dictionary<string, int> indexes = new Dictionary<string, int>();

        public HeaderRecord(params string[] names)
            : base(names)
        {
            for (int i = 0; i < this.Count; i++)
            {
                this.indexes.Add(this[i], i);
            }
        }

        internal int this[string name] => this.indexes[name];

        internal bool TryGetIndex(string name, out int index)
        {
            index = -1;
            return name != null && this.indexes.TryGetValue(name, out index);
        }
    }

    /// <summary>One row of values, readable by position or, through its header, by column name.</summary>
    public sealed class DataRecord : RecordBase
    {
        public DataRecord(HeaderRecord headerRecord)
            : this(headerRecord, null)
        {
        }

        internal DataRecord(HeaderRecord headerRecord, IEnumerable<string> values)
            : base(values)
        {
            this.HeaderRecord = headerRecord;
        }

        internal HeaderRecord HeaderRecord { get; }

        public string this[string columnName]
        {
            get
            {
                if (this.HeaderRecord == null)
                {
                    throw new InvalidOperationException("The record has no header record.");
                }

                return this[this.HeaderRecord[columnName]];
            }
        }

        public string GetValueOrNull(string columnName)
        {
            return this.HeaderRecord != null && this.HeaderRecord.TryGetIndex(columnName, out int index) && index < this.Count
                ? this[index]
                : null;
        }
    }
}
