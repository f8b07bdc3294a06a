/*
 * Exposes CSV text, read either from a file on disk or from an embedded string, as a data source
 * with column names, a row count, row enumeration and paged previews. A provider object hands out
 * a fresh reader on each request. The source sets the separator on every reader and derives column
 * names from the first record. It caches those names and the count of valid rows until the
 * separator, the header flag or the provider changes. Rows whose field count differs from the
 * column count are dropped wherever rows are read. Serialization stores the settings as properties
 * and the content as a "file:" path, the full text or a reduced table of the columns used by
 * registered views; deserialization chooses the provider from that prefix.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using TalbeRia.Core.Diagrams.Base;
using TalbeRia.Core.Diagrams.Serialization;
using TalbeRia.Core.Data;

namespace TalbeRia.Core.Diagrams.Data.Csv
{
    public class CsvDataSource : IDataSource, IXmlSerializable, ISerializable
    {
        /// <summary>
        /// Views added through RegisterView; reduced serialization reads their column names to
        /// decide which columns to write.
        /// </summary>
        private readonly List<DataView> views;
        /// <summary>
        /// Cached column names; null means they have not been computed yet or were cleared by
        /// OnColumnsChanged.
        /// </summary>
        private string[] columns;
        /// <summary>
        /// Cached count of valid rows; -1 marks it as unknown, and OnRowsChanged resets it to that.
        /// </summary>
        private long length = -1;
        private ICsvDataProvider dataProvider;
        private char valueSeparator;
        private bool hasHeaders;
        private bool isAvailable;

        public event Action RowsChanged;
        public event Action ColumnsChanged;
        public event Action IsAvailableChanged;
        public event Action DataChanged;

        public CsvDataSource()
        {
            this.views = new List<DataView>();
            // Goes through the property rather than the field: the field starts as '\0', which
            // differs from ',', so the setter runs and clears both caches.
            this.ValueSeparator = ',';
            this.ID = Guid.NewGuid();
        }

        public static string XmlElementName => "data-csv";

        public string Name { get; set; }

        /// <summary>
        /// The event fires only on a real transition, so repeated assignments of the same value
        /// stay silent.
        /// </summary>
        public bool IsAvailable
        {
            get => this.isAvailable;
            private set
            {
                if (this.isAvailable != value)
                {
                    this.isAvailable = value;
                    this.IsAvailableChanged?.Invoke();
                }
            }
        }

        public string ElementName => XmlElementName;

        public IReadOnlyCollection<DataView> Views => this.views;

        public IDataViewBuilder CreateViewBuilder()
        {
            return new CsvDataViewBuilder(this);
        }

        public char ValueSeparator
        {
            get => this.valueSeparator;
            set
            {
                if (this.valueSeparator == value)
                {
                    return;
                }

                // A new separator changes how records split into fields, which changes both the
                // column count and which rows pass the field-count check, so both caches are
                // cleared.
                this.valueSeparator = value;
                this.OnRowsChanged();
                this.OnColumnsChanged();
            }
        }

        public bool HasHeaders
        {
            get => this.hasHeaders;
            set
            {
                if (this.hasHeaders == value)
                {
                    return;
                }

                this.hasHeaders = value;
                this.OnRowsChanged();
            }
        }

        public CsvDataSource.ICsvDataProvider DataProvider
        {
            get => this.dataProvider;
            set
            {
                if (this.dataProvider == value)
                {
                    return;
                }

                // The handler is removed before the swap so that change notices from the replaced
                // provider no longer reach this source.
                if (this.dataProvider != null)
                {
                    this.dataProvider.Changed -= this.OnDataProviderChanged;
                }

                this.dataProvider = value;
                if (this.dataProvider != null)
                {
                    this.dataProvider.Changed += this.OnDataProviderChanged;
                }

                // Availability is taken from the new provider at once; a null provider makes the
                // source unavailable.
                this.IsAvailable = value?.IsAvailable ?? false;
                this.OnRowsChanged();
                this.OnColumnsChanged();
                this.DataChanged?.Invoke();
            }
        }

        public Guid ID { get; private set; }

        public CsvEmbedMode EmbedMode { get; set; }

        /// <summary>
        /// Column names are computed synchronously and wrapped in a completed task; the result is
        /// null while no usable provider is set.
        /// </summary>
        public Task<string[]> GetColumns()
        {
            return Task.FromResult(this.columns_internal());
        }

        /// <summary>
        /// Reads every record once and counts only the valid ones. Example: with HasHeaders set and
        /// the text "a,b,c" followed by three 3-field rows and one 2-field row, there are 3
        /// columns, the header is skipped and the count is 3.
        /// </summary>
        public async Task<long> GetLength()
        {
            if (this.DataProvider == null || !this.DataProvider.IsAvailable)
            {
                return -1;
            }

            // The count is cached until the separator, HasHeaders or the provider changes (see
            // OnRowsChanged).
            if (this.length != -1)
            {
                return this.length;
            }

            long count = 0;
            using (var reader = this.CreateReader())
            {
                // Attaching the computed names lets records be indexed by column name, which
                // reduced serialization relies on through row[c].
                reader.HeaderRecord = new KBCsv.HeaderRecord(this.columns_internal());
                if (this.HasHeaders)
                {
                    // ignore the header
                    reader.SkipRecord();
                }

                while (reader.HasMoreRecords)
                {
                    var record = await reader.ReadDataRecordAsync();
                    if (this.isValidRow(record))
                    {
                        count++;
                    }
                }
            }

            this.length = count;
            return this.length;
        }

        /// <summary>
        /// Lazy iterator: each enumeration opens its own reader, and that reader is disposed when
        /// the enumeration finishes or is abandoned. The check uses this source's own availability
        /// flag, which UpdateState can also set.
        /// </summary>
        public IEnumerable<KBCsv.DataRecord> ToEnumerable()
        {
            if (this.DataProvider == null || !this.IsAvailable)
            {
                yield break;
            }

            using (var reader = this.CreateReader())
            {
                reader.HeaderRecord = new KBCsv.HeaderRecord(this.columns_internal());
                if (this.HasHeaders)
                {
                    // ignore the header
                    reader.SkipRecord();
                }

                while (reader.HasMoreRecords)
                {
                    var record = reader.ReadDataRecord();
                    if (this.isValidRow(record))
                    {
                        yield return record;
                    }
                }
            }
        }

        /// <summary>
        /// Handles the provider's Changed event; for a file provider, this comes from a
        /// FileSystemWatcher callback on a thread-pool thread.
        /// </summary>
        private void OnDataProviderChanged()
        {
            this.IsAvailable = this.dataProvider?.IsAvailable ?? false;
            this.OnRowsChanged();
            this.OnColumnsChanged();
            this.DataChanged?.Invoke();
        }

        private bool isValidRow(KBCsv.DataRecord record)
        {
            // Example: with 3 columns, the row "x,y" yields 2 fields and is skipped.
            return record.Count == this.columns.Length;
        }

        public void Serialize(XmlSerializationInfo info)
        {
            // data
            info.AddProperty("id", this.ID);
            info.AddProperty("name", this.Name);
            info.AddProperty("separator", this.ValueSeparator);
            // The key spelling must match Deserialize, or saved documents will not load. Reduced
            // (partial) content always starts with a header row.
            info.AddProperty("has-headders", this.HasHeaders || this.EmbedMode == CsvEmbedMode.Partial);
            info.AddProperty("embed-mode", this.EmbedMode.ToString());

            // content (text or reference)
            this.serializeContent(info);
        }

        public void Deserialize(XmlSerializationInfo info)
        {
            // data
            this.ID = info.ReadGuidProperty("id");
            this.Name = info.ReadStringProperty("name");
            this.ValueSeparator = info.ReadCharProperty("separator");
            // HasHeaders is restored before DataProvider is set, so the first column read after
            // loading already uses the saved header setting.
            this.HasHeaders = info.ReadBoolProperty("has-headders");
            this.EmbedMode = (CsvEmbedMode)info.ReadEnumProperty(typeof(CsvEmbedMode), "embed-mode");

            // read content
            string content = info.GetContent();
            // Content that starts with "file:" names a file, and the rest of the first line is
            // used as the path; any other content, including none, becomes embedded text.
            if (content.StartsWith("file:"))
            {
                string filename = Regex.Match(content, "file:(.*)").Groups[1].Value;
                this.DataProvider = new FileCsvDataProvider(filename);
                return;
            }

            this.DataProvider = new TextCsvDataProvider(content);
        }

        public async Task<IDataPreviewProvider> GeneratePreview(int? maxRowCount = null)
        {
            // Returns null rather than an empty preview while there is no usable provider.
            if (this.DataProvider == null || !this.DataProvider.IsAvailable)
            {
                return null;
            }

            // Column names are resolved on the calling thread before the rows are loaded in the
            // background.
            string[] colNames = this.columns_internal();
            var provider = new CsvDataPreviewProvider(this, colNames, maxRowCount);
            await provider.Load();
            return provider;
        }

        public void RegisterView(DataView view)
        {
            this.views.Add(view);
        }

        public void UnregisterView(DataView view)
        {
            this.views.Remove(view);
        }

        /// <summary>
        /// Lets callers override availability; the next provider change or provider notice replaces
        /// it with the provider's own state.
        /// </summary>
        public void UpdateState(bool availability)
        {
            this.IsAvailable = availability;
        }

        /// <summary>
        /// The caller owns the returned reader and must dispose it. PreserveLeadingWhiteSpace keeps
        /// spaces that follow a separator as part of the value.
        /// </summary>
        internal KBCsv.CsvReader CreateReader()
        {
            KBCsv.CsvReader reader = this.DataProvider.GetReader();
            reader.ValueSeparator = this.ValueSeparator;
            reader.PreserveLeadingWhiteSpace = true;
            return reader;
        }

        /// <summary>
        /// Only the first record is read. With headers, empty names get a 1-based default, so
        /// "id,,name" becomes id, COL2, name. Without headers, the first row only supplies the
        /// count, so 4 fields give COL1 to COL4.
        /// </summary>
        private string[] columns_internal()
        {
            if (this.DataProvider == null || !this.DataProvider.IsAvailable)
            {
                return null;
            }

            if (this.columns != null)
            {
                return this.columns;
            }

            string noColFmt = "COL{0}";
            using (var reader = this.CreateReader())
            {
                string[] cols = reader.ReadDataRecord().ToArray();
                if (this.HasHeaders)
                {
                    // The array from the reader is cached as-is, and its empty entries are
                    // replaced in place.
                    this.columns = cols;

                    // create default names for empty headers
                    for (int i = 0; i < this.columns.Length; i++)
                    {
                        if (string.IsNullOrEmpty(this.columns[i]))
                        {
                            this.columns[i] = string.Format(noColFmt, i + 1);
                        }
                    }
                }
                else
                {
                    // default names
                    int count = cols.Length;
                    this.columns = Enumerable.Range(1, count).Select(c => string.Format(noColFmt, c)).ToArray();
                }
            }

            return this.columns;
        }

        private void serializeContent(XmlSerializationInfo info)
        {
            if (this.DataProvider == null)
            {
                return;
            }

            // content
            if (this.EmbedMode == CsvEmbedMode.None)
            {
                // save as path
                if (this.DataProvider is FileCsvDataProvider fileDataProvider)
                {
                    info.AddContent("file:" + fileDataProvider.Filename);
                }
                else
                {
                    // Text that was opened embedded has no file to refer to, so it stays embedded.
                    info.AddContent(this.DataProvider.GetContent());
                }
            }
            else if (this.EmbedMode == CsvEmbedMode.Full)
            {
                // content
                info.AddContent(this.DataProvider.GetContent());
            }
            else
            {
                // reduced columns
                string[] columnNames = this.views.Select(c => c.ColumnName).Distinct().ToArray();
                // Reduced mode writes nothing when no view uses a column. Views that use every
                // column still get them written below, with the header row the load expects.
                if (columnNames.Length == 0)
                {
                    // nothing to reduce
                    return;
                }

                using (var ms = new MemoryStream())
                {
                    // create writer
                    var writer = new KBCsv.CsvWriter(ms);
                    writer.ValueSeparator = this.ValueSeparator;

                    // save the header
                    var header = new KBCsv.HeaderRecord(columnNames);
                    // The reduced text always carries a header row, so it is saved with HasHeaders
                    // set.
                    writer.WriteRecord(header);

                    // save the rows
                    foreach (var row in this.ToEnumerable())
                    {
                        // Each output record is built on the reduced header, and its values are
                        // added in header order, looked up by name in the source row.
                        var r = new KBCsv.DataRecord(header);
                        foreach (string c in columnNames)
                        {
                            r.Add(row[c]);
                        }

                        writer.WriteRecord(r);
                    }

                    // Flushing before rewinding makes sure all buffered output is in the memory
                    // stream before it is read back.
                    writer.Flush();

                    // create the content string
                    ms.Position = 0;
                    // The StreamReader detects the encoding from the bytes the writer produced,
                    // falling back to UTF-8.
                    using (var sr = new StreamReader(ms))
                    {
                        info.AddContent(sr.ReadToEnd());
                    }
                }
            }
        }

        private void OnRowsChanged()
        {
            this.length = -1;
            this.RowsChanged?.Invoke();
        }

        private void OnColumnsChanged()
        {
            this.columns = null;
            this.ColumnsChanged?.Invoke();
        }

        /// <summary>
        /// A watcher is created only when the file's directory exists; a bare file name has an
        /// empty directory part, so it gets no watcher and never raises Changed.
        /// </summary>
        public class FileCsvDataProvider : ICsvDataProvider
        {
            private readonly string filename;
            private readonly FileSystemWatcher fileSystemWatcher;

            public FileCsvDataProvider(string filename)
            {
                string dirPath = Path.GetDirectoryName(filename);
                if (Directory.Exists(dirPath))
                {
                    // add watcher
                    this.fileSystemWatcher = new FileSystemWatcher(dirPath)
                    {
                        Filter = Path.GetFileName(filename),
                        EnableRaisingEvents = true
                    };
                    this.fileSystemWatcher.Changed += this.OnChanged;
                }

                this.filename = filename;
            }

            public event Action Changed;

            public string Filename => this.filename;

            /// <summary>
            /// Evaluated against the file system on every access, so deleting the file makes the
            /// provider unavailable without any event.
            /// </summary>
            public bool IsAvailable => !string.IsNullOrEmpty(this.filename) && File.Exists(this.filename);

            public KBCsv.CsvReader GetReader()
            {
                // FileShare.ReadWrite lets the file be read while another process holds it open
                // for writing; the stream is opened for asynchronous I/O with a 4096-byte buffer.
                FileStream fs = new FileStream(this.filename, FileMode.Open, FileAccess.Read, FileShare.ReadWrite, 4096, true);
                return new KBCsv.CsvReader(fs);
            }

            public string GetContent()
            {
                return File.ReadAllText(this.filename);
            }

            private void OnChanged(object sender, FileSystemEventArgs e)
            {
                this.Changed?.Invoke();
            }
        }

        /// <summary>
        /// The text is fixed at construction, and Changed is never raised.
        /// </summary>
        public class TextCsvDataProvider : ICsvDataProvider
        {
            private readonly string content;

            public TextCsvDataProvider(string content)
            {
                this.content = content;
            }

            public event Action Changed;

            public string Content => this.content;

            /// <summary>
            /// Null or empty text counts as unavailable, so sources loaded with no content report
            /// no columns and no rows.
            /// </summary>
            public bool IsAvailable => !string.IsNullOrEmpty(this.content);

            public KBCsv.CsvReader GetReader()
            {
                return KBCsv.CsvReader.FromCsvString(this.content);
            }

            public string GetContent()
            {
                return this.content;
            }
        }

        public interface ICsvDataProvider
        {
            bool IsAvailable { get; }

            KBCsv.CsvReader GetReader();

            string GetContent();

            event Action Changed;
        }

        /// <summary>
        /// Builds a DataView whose columns carry the source's names with positional indices, and
        /// appends rows to it each time Load completes.
        /// </summary>
        public class CsvDataPreviewProvider
        : IDataPreviewProvider
        {
            private readonly TalbeRia.Core.Data.DataView dataView;
            private readonly CsvDataSource dataSource;
            private readonly bool isPagedEnabled;
            private bool isLoaded;
            private int pageSize;

            private int currentPage;

            public CsvDataPreviewProvider(CsvDataSource dataSource, string[] columNames, int? maxRowCount)
            {
                this.dataSource = dataSource;
                // Without maxRowCount, pageSize stays 0 and paging is off, so one Load reads every
                // valid row.
                if (maxRowCount.HasValue)
                {
                    this.pageSize = maxRowCount.Value;
                    this.isPagedEnabled = true;
                }

                TalbeRia.Core.Data.DataViewColumn[] cols = new TalbeRia.Core.Data.DataViewColumn[columNames.Length];
                for (int i = 0; i < columNames.Length; i++)
                {
                    cols[i] = new TalbeRia.Core.Data.DataViewColumn(columNames[i], i);
                }

                this.dataView = new TalbeRia.Core.Data.DataView { Columns = cols };
            }

            public TalbeRia.Core.Data.DataView DataView => this.dataView;

            public bool IsPagingEnabled => this.isPagedEnabled;

            public bool IsLoaded => this.isLoaded;

            public int PageSize => this.pageSize;

            /// <summary>
            /// Rows are read on the thread pool, then appended on the caller's synchronization
            /// context, which must exist for FromCurrentSynchronizationContext. If the read fails,
            /// the continuation does not run, no rows are added and the returned task ends
            /// cancelled.
            /// </summary>
            public Task Load()
            {
                return Task.Run(this.loadCsv)
                .ContinueWith(this.onRowsLoaded, CancellationToken.None,
                    TaskContinuationOptions.OnlyOnRanToCompletion,
                    TaskScheduler.FromCurrentSynchronizationContext());
            }

            private List<TalbeRia.Core.Data.DataViewRow> loadCsv()
            {
                var rows = this.dataSource.ToEnumerable();
                if (this.isPagedEnabled)
                {
                    // Each paged call advances to the next page. For example, with pageSize 50,
                    // the second call skips 50 rows and takes rows 51 to 100.
                    rows = rows.Skip(this.currentPage * this.pageSize).Take(this.pageSize);
                    this.currentPage++;
                }

                List<TalbeRia.Core.Data.DataViewRow> result = new List<TalbeRia.Core.Data.DataViewRow>(this.pageSize);
                foreach (KBCsv.DataRecord row in rows)
                {
                    // Each row's index is its position within this batch.
                    TalbeRia.Core.Data.DataViewRow r = new TalbeRia.Core.Data.DataViewRow(this.dataView, result.Count);
                    r.SetData(row.ToArray());
                    result.Add(r);
                }

                return result;
            }

            private void onRowsLoaded(Task<List<TalbeRia.Core.Data.DataViewRow>> task)
            {
                var rows = task.Result;
                this.dataView.AddRange(rows);
                // A short page means the source is exhausted. For example, with pageSize 50, a
                // batch of 30 rows marks the preview as loaded.
                this.isLoaded = rows.Count < this.pageSize;
            }
        }
    }
}
