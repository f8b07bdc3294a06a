// Stand-in for the KBCsv library's writer: writes records of separated values, quoting a value
// that holds the separator, a quote, a line break or outer white space.
using System;
using System.IO;
using System.Linq;
using System.Text;

namespace KBCsv
{
    public sealed class CsvWriter : IDisposable
    {
        private readonly TextWriter writer;

        public CsvWriter(Stream stream)
        {
            this.writer = new StreamWriter(stream, new UTF8Encoding(false));
            this.ValueSeparator = ',';
        }

        public char ValueSeparator { get; set; }

        public void WriteRecord(RecordBase record)
        {
            this.writer.Write(string.Join(this.ValueSeparator.ToString(), record.Select(this.Escape)));
            this.writer.Write(Environment.NewLine);
        }

        public void Flush()
        {
            this.writer.Flush();
        }

        public void Dispose()
        {
            this.writer.Dispose();
        }

        private string Escape(string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                return value ?? string.Empty;
            }

            bool mustQuote = value.IndexOfAny(new[] { this.ValueSeparator, '"', '\r', '\n' }) >= 0
                || char.IsWhiteSpace(value[0]) || char.IsWhiteSpace(value[value.Length - 1]);
            return mustQuote ? "\"" + value.Replace("\"", "\"\"") + "\"" : value;
        }
    }
}
