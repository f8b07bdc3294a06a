// Stand-in for the KBCsv library's reader: reads records of separated values, with values in
// double quotes holding separators, line breaks and doubled quotes.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Threading.Tasks;

namespace KBCsv
{
    public sealed class CsvReader : IDisposable
    {
        private readonly TextReader reader;

        public CsvReader(Stream stream)
            : this(new StreamReader(stream))
        {
        }

        private CsvReader(TextReader reader)
        {
            this.reader = reader;
            this.ValueSeparator = ',';
        }

        public static CsvReader FromCsvString(string csv)
        {
            return new CsvReader(new StringReader(csv));
        }

        public char ValueSeparator { get; set; }

        /// <summary>When false, white space before an unquoted value is dropped.</summary>
        public bool PreserveLeadingWhiteSpace { get; set; }

        /// <summary>The header given to each data record read from now on.</summary>
        public HeaderRecord HeaderRecord { get; set; }

        public bool HasMoreRecords => this.reader.Peek() != -1;

        public bool SkipRecord()
        {
            return this.ReadValues() != null;
        }

        public DataRecord ReadDataRecord()
        {
            var values = this.ReadValues();
            return values == null ? null : new DataRecord(this.HeaderRecord, values);
        }

        /// <summary>
        /// This read is synchronous and hands back an already completed task, while KBCsv's
        /// ReadDataRecordAsync reads from the underlying reader asynchronously.
        /// </summary>
        public Task<DataRecord> ReadDataRecordAsync()
        {
            return Task.FromResult(this.ReadDataRecord());
        }

        public void Dispose()
        {
            this.reader.Dispose();
        }

        private List<string> ReadValues()
        {
            if (this.reader.Peek() == -1)
            {
                return null;
            }

            var values = new List<string>();
            var value = new StringBuilder();
            bool quoted = false, wasQuoted = false;
            while (true)
            {
                int c = this.reader.Read();
                if (quoted)
                {
                    if (c == -1)
                    {
                        quoted = false;
                    }
                    else if (c == '"' && this.reader.Peek() == '"')
                    {
                        value.Append((char)this.reader.Read());
                    }
                    else if (c == '"')
                    {
                        quoted = false;
                    }
                    else
                    {
                        value.Append((char)c);
                    }

                    continue;
                }

                if (c == -1 || c == '\n' || c == '\r' || c == this.ValueSeparator)
                {
                    values.Add(value.ToString());
                    value.Clear();
                    wasQuoted = false;
                    if (c == '\r' && this.reader.Peek() == '\n')
                    {
                        this.reader.Read();
                    }

                    if (c != this.ValueSeparator)
                    {
                        return values;
                    }
                }
                else if (c == '"' && !wasQuoted && IsBlank(value))
                {
                    value.Clear();
                    quoted = wasQuoted = true;
                }
                else if (value.Length > 0 || this.PreserveLeadingWhiteSpace || !char.IsWhiteSpace((char)c))
                {
                    value.Append((char)c);
                }
            }
        }

        private static bool IsBlank(StringBuilder value)
        {
            for (int i = 0; i < value.Length; i++)
            {
                if (!char.IsWhiteSpace(value[i]))
                {
                    return false;
                }
            }

            return true;
        }
    }
}
