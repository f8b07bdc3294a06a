/*
 * Reads a label library from a SQLite database in which directories form a tree through a parent
 * `directory` column and templates belong to a directory. Every public query opens its own
 * connection from the factory, runs on a thread-pool task, and maps rows through ReadDirectories
 * or ReadTemplateHeaders into entries that hold a reference back to this loader so they can ask
 * for their own contents later. Full template details are fetched on demand by LoadTemplate, which
 * resolves supply info and orientation through the printer management service. Templates, supply
 * infos and orientations are kept in concurrent dictionaries shared by all calls, and nothing in
 * this class removes entries from them.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data.Common;
using System.Data.SQLite;
using System.IO;
using System.Threading.Tasks;
using System.Windows.Media;
using TalbeRia.Infrastructure.Model;
using TalbeRia.Infrastructure.Utils;
using Prism.Logging;
using Splat;
using TalbeRia.Shared;

namespace TalbeRia.Infrastructure.Library
{
    public class DbLabelLoader: IxtaVexLoader
    {
        /// <summary>
        /// Called once per query; each connection is disposed when that query's method ends, so the
        /// loader keeps no connection open between calls.
        /// </summary>
        private readonly Func<DbConnection> createConnection;
        private readonly IPrinterManagementService printerManagementService;
        private readonly ILoggerFacade logger;
        /// <summary>
        /// Copied into every directory and template entry this loader creates.
        /// </summary>
        private readonly bool isStock;
        /// <summary>
        /// Fully loaded templates keyed by id, so a repeated LoadTemplate for the same id skips the
        /// database and the image decode.
        /// </summary>
        private readonly ConcurrentDictionary<long, LabelLibraryTemplateEntry> templateCache;
        private ConcurrentDictionary<long, SupplyOrientation> supplyOrientations;
        /// <summary>
        /// Keyed by supply id; only non-null results are stored, so a supply the service cannot
        /// find is looked up again on every load.
        /// </summary>
        private ConcurrentDictionary<string, SupplyInfo> supplyInfos;

        public DbLabelLoader(Func<DbConnection> createConnection, bool isStock, IPrinterManagementService printerManagementService, ILoggerFacade logger)
        {
            this.createConnection = createConnection;
            this.isStock = isStock;
            this.printerManagementService = printerManagementService;
            this.logger = logger;
            this.templateCache = new ConcurrentDictionary<long, LabelLibraryTemplateEntry>();
            this.supplyOrientations = new ConcurrentDictionary<long, SupplyOrientation>();
            this.supplyInfos = new ConcurrentDictionary<string, SupplyInfo>();
        }

        /// <inheritdoc/>
        public Task<IReadOnlyCollection<LabelLibraryDirectoryEntry>> GetTopLevelDirectories()
        {
            // Task.Run moves the blocking ADO.NET calls off the caller's thread.
            return Task.Run((Func<IReadOnlyCollection<LabelLibraryDirectoryEntry>>)(() =>
            {
                var list = new List<LabelLibraryDirectoryEntry>();

                using var conn = this.createConnection();
                conn.Open();
                using var cmd = conn.CreateCommand();
                // Rows with a NULL parent are the roots, which is why the parent passed to
                // ReadDirectories is null.
                cmd.CommandText = "select id, name from directories where directory is null";

                using var reader = cmd.ExecuteReader();
                list.AddRange(this.ReadDirectories(reader, null));
                return list.AsReadOnly();
            }));
        }

        /// <inheritdoc/>
        public async Task<LabelLibraryTemplateEntry> LoadTemplate(LabelLibraryTemplateEntry template)
        {
            // The check and the later TryAdd are separate steps: two concurrent loads of one id
            // both query the database, the dictionary keeps the first result added, and each
            // caller returns its own object.
            if(this.templateCache.TryGetValue(template.Id, out var cachedTemplate))
            {
                return cachedTemplate;
            }

            this.logger.Log("Loading template details for " + template.Name, Category.Debug, Priority.None);
            using var conn = this.createConnection();
            conn.Open();
            using var cmd = conn.CreateCommand();
            // The column order here must match the indexes ReadTemplate reads by position.
            cmd.CommandText = "select t.id, t.name, t.full_path, t.supply_id, t.template_width, t.template_height, t.supply_orientation, t.modified, t.image from templates t where t.id = @id";
            cmd.Parameters.Add(new SQLiteParameter("@id", System.Data.DbType.Int32) { Value = template.Id });
            using var reader = cmd.ExecuteReader();
            // The query does not select the directory, so the one from the passed header is
            // carried over.
            var loadedTemplate = await this.ReadTemplate(reader, template.Directory);

            this.templateCache.TryAdd(loadedTemplate.Id, loadedTemplate);
            return loadedTemplate;
        }

        /// <inheritdoc/>
        public Task<IReadOnlyCollection<IxtaVexLibraryItem>> LoadDirectory(LabelLibraryDirectoryEntry directory)
        {
            return Task.Run((Func<IReadOnlyCollection<IxtaVexLibraryItem>>)(() =>
            {
                this.logger.Log("Loading directory content for " + directory.Name, Category.Debug, Priority.None);
                var list = new List<IxtaVexLibraryItem>();

                using var conn = this.createConnection();
                conn.Open();
                using var cmd = conn.CreateCommand();
                // Subdirectories are read first, so they come before templates in the returned
                // list.
                cmd.CommandText = "select id, name from directories where directory=@directory";
                cmd.Parameters.Add(new SQLiteParameter("@directory", System.Data.DbType.Int32) { Value = directory.Id });

                // This reader is disposed before the same command is rerun with new text; the
                // @directory parameter stays attached and is reused by the second query.
                using (var reader = cmd.ExecuteReader())
                {
                    list.AddRange(this.ReadDirectories(reader, directory));
                }

                cmd.CommandText = "select t.id, t.name, t.modified from templates t where t.directory = @directory order by t.name";

                using var reader2 = cmd.ExecuteReader();
                list.AddRange(this.ReadTemplateHeaders(reader2, directory));
                return list.AsReadOnly();
            }));
        }

        /// <inheritdoc/>
        public Task<IReadOnlyCollection<LabelLibraryTemplateEntry>> FindTemplates(string name, LabelLibraryDirectoryEntry inFolder)
        {
            return Task.Run((Func<IReadOnlyCollection<LabelLibraryTemplateEntry>>)(() =>
            {
                var list = new List<LabelLibraryTemplateEntry>();

                using var conn = this.createConnection();
                conn.Open();
                using var cmd = conn.CreateCommand();
                cmd.CommandText = "select t.id, t.name, t.modified from templates t where t.name like @name";
                // Wrapping the name in % gives a substring match, e.g. "box" becomes "%box%" and
                // matches "Shipping Box 4x6"; a % or _ inside the name also acts as a wildcard.
                cmd.Parameters.Add(new SQLiteParameter("@name", System.Data.DbType.String) { Value = string.Format("%{0}%", name) });

                // A null folder searches templates in every directory.
                if (inFolder != null)
                {
                    cmd.CommandText += " and t.directory = @directory";
                    cmd.Parameters.Add(new SQLiteParameter("@directory", System.Data.DbType.Int64) { Value = inFolder.Id });
                }

                using var reader = cmd.ExecuteReader();
                // Results are given a null directory even when a folder filter was applied.
                list.AddRange(this.ReadTemplateHeaders(reader, null));
                return list.AsReadOnly();
            }));
        }

        /// <inheritdoc/>
        public Task<IReadOnlyCollection<LabelLibraryTemplateEntry>> GetAllTemplates(LabelLibraryDirectoryEntry inFolder)
        {
            return Task.Run((Func<IReadOnlyCollection<LabelLibraryTemplateEntry>>)(() =>
            {
                var list = new List<LabelLibraryTemplateEntry>();

                using var conn = this.createConnection();
                conn.Open();
                using var cmd = conn.CreateCommand();
                cmd.CommandText = "select t.id, t.name, t.modified from templates t";

                if (inFolder != null)
                {
                    cmd.CommandText += " where t.directory = @directory";
                    cmd.Parameters.Add(new SQLiteParameter("@directory", System.Data.DbType.Int64) { Value = inFolder.Id });
                }

                using var reader = cmd.ExecuteReader();
                list.AddRange(this.ReadTemplateHeaders(reader, null));
                return list.AsReadOnly();
            }));
        }

        /// <summary>
        /// An iterator, so rows are read only while AddRange enumerates it; it must be consumed
        /// before the reader is disposed.
        /// </summary>
        private IEnumerable<LabelLibraryDirectoryEntry> ReadDirectories(DbDataReader reader, LabelLibraryDirectoryEntry directory)
        {
            if (reader.HasRows)
            {
                while (reader.Read())
                {
                    // Directory ids are read as Int32, while template ids are read as Int64.
                    var id = reader.GetInt32(0);
                    var name = reader.GetString(1);
                    yield return new LabelLibraryDirectoryEntry(name, directory, this.isStock, this, id);
                }
            }
        }

        /// <inheritdoc/>
        public IEnumerable<LabelLibraryTemplateEntry> ReadTemplateHeaders(DbDataReader reader, LabelLibraryDirectoryEntry directory)
        {
            if (reader.HasRows)
            {
                while (reader.Read())
                {
                    // Column positions follow the select lists in LoadDirectory, FindTemplates and
                    // GetAllTemplates: id, name, modified.
                    var i = 0;
                    var id = reader.GetInt64(i++);
                    var name = reader.GetString(i++);
                    // Stored as a Windows file time (100 ns ticks since 1601);
                    // DateTime.FromFileTime converts it to local time.
                    var modified = reader.GetInt64(i++);
                    yield return new LabelLibraryTemplateEntry(id, name, directory, this.isStock, DateTime.FromFileTime(modified), this);
                }
            }
        }

        #region reader extensions
        /// <inheritdoc/>
        public async Task<LabelLibraryTemplateEntry> ReadTemplate(DbDataReader reader, LabelLibraryDirectoryEntry directory)
        {
            // Only the first row is used, since the query selects a single id.
            if (reader.Read())
            {
                int i = 0;
                var id = reader.GetInt64(i++);
                var name = reader.GetString(i++);
                var fullPath = reader.GetString(i++);
                var supplyId = DbUtils.GetStringOrDefault(reader, i++);
                var width = DbUtils.GetDecimalOrDefault(reader, i++);
                var height = DbUtils.GetDecimalOrDefault(reader, i++);
                // Orientation is read without a null check, unlike the supply and size columns
                // before it.
                var orientationId = reader.GetInt16(i++);
                var modified = reader.GetInt64(i++);
                var bytes = DbUtils.GetBlob(reader, i++)?.ToArray();
                SupplyInfo supplyInfo = null;
                // An empty or missing supply id leaves supplyInfo null; a cache hit fills it
                // through the out variable and skips the service call.
                if(!string.IsNullOrEmpty(supplyId) && !this.supplyInfos.TryGetValue(supplyId, out supplyInfo))
                {
                    supplyInfo = await this.printerManagementService.FindSupplyInfo(supplyId);
                    if (supplyInfo != null)
                    {
                        this.supplyInfos.TryAdd(supplyId, supplyInfo);
                    }
                }

                // The orientation from the service is cached as returned, and its Orientation
                // value goes into the entry built below.
                if(!this.supplyOrientations.TryGetValue(orientationId, out var orientation))
                {
                    orientation = await this.printerManagementService.GetOrientationById(orientationId);
                    this.supplyOrientations.TryAdd(orientationId, orientation);
                }

                ImageSource imageSource = null;
                // The image blob is optional; without it the entry gets a null image.
                if (bytes != null)
                {
                    using var ms = new MemoryStream(bytes);
                    // Splat's BitmapLoader decodes the bytes and ToNative turns the result into a
                    // WPF ImageSource; the stream is disposed when this block ends, after the
                    // await.
                    var bitmap = await BitmapLoader.Current.Load(ms, null, null);
                    imageSource = bitmap?.ToNative();
                }

                return new LabelLibraryTemplateEntry(id, name, fullPath, directory, supplyInfo, width, height, orientation.Orientation, imageSource, this.isStock, DateTime.FromFileTime(modified));
            }
            else
            {
                // No matching row gives null to the caller.
                return null;
            }
        }
        #endregion
    }
}
