/*
 * Crawls a folder tree and writes its directories and label template files into a SQLite label
 * library, all inside one transaction. The nested Builder either creates or empties a database
 * file, or adds the schema to a caller's connection. It then sets the target folder and options
 * before Build returns the indexer. Index walks the tree depth-first and reuses two prepared
 * commands whose parameters are kept as fields, so each directory is looked up or inserted and
 * each readable template becomes one row. Template metadata is read differently for format
 * versions 1 and 2.
 */
using TalbeRia.Core.Diagrams.Serialization;
using TalbeRia.Infrastructure.Model;
using TalbeRia.Infrastructure.Utils;
using Prism.Logging;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using System.Security.AccessControl;
using System.Xml.Linq;

namespace TalbeRia.Infrastructure.Library
{
    /// <summary>
    /// Constructed only through Builder, because its constructor is private.
    /// </summary>
    public class FolderIndexer
    {
        /// <summary>
        /// Each setter changes the single indexer passed to the private constructor and returns the
        /// builder for chaining. Build hands back that same object, so setter calls made after
        /// Build still affect it.
        /// </summary>
        public class Builder
        {
            private FolderIndexer instance;
            private Builder(FolderIndexer instance)
            {
                this.instance = instance;
            }


            /// <summary>
            /// The connection opened here belongs to the indexer, which keeps CloseConnection at
            /// its default of true and so closes it at the end of Index. An existing file is
            /// assumed to hold the schema already; a new file gets the full schema.
            /// </summary>
            public static Builder CreateSqliteFile(string dbFile, ILoggerFacade logger)
            {
                if (File.Exists(dbFile))
                {
                    var connection = new SQLiteConnection(string.Format("data source={0};BinaryGuid=false", dbFile));
                    connection.Open();
                    // Vacuums the file and removes every row from both library tables, so the
                    // index is rebuilt from scratch rather than merged with earlier results.
                    using (var command = new SQLiteCommand("VACUUM; DELETE FROM LabelLibraryTemplates; DELETE FROM LabelLibraryDirectories;", connection))
                        command.ExecuteNonQuery();

                    return new Builder(new FolderIndexer(connection, logger));
                }
                else
                {
                    // New file: create it, then run the whole schema, including the views.
                    SQLiteConnection.CreateFile(dbFile);
                    var connection = new SQLiteConnection(string.Format("data source={0};BinaryGuid=false", dbFile));
                    connection.Open();

                    using (var command = new SQLiteCommand(CREATE_STATEMENT, connection))
                        command.ExecuteNonQuery();

                    return new Builder(new FolderIndexer(connection, logger));
                }
            }

            /// <summary>
            /// The caller owns the connection, which must already be open and must not yet hold
            /// these tables or views: the CREATE statements have no IF NOT EXISTS and would fail.
            /// CloseConnection is set to false so Index leaves the connection open.
            /// </summary>
            public static Builder Create(DbConnection connection, ILoggerFacade logger)
            {
                    using (var command = connection.CreateCommand())
                    {
                        command.CommandText = CREATE_STATEMENT;
                        command.ExecuteNonQuery();
                    }
                    var fi = new FolderIndexer(connection, logger);
                    fi.CloseConnection = false;
                    return new Builder(fi);
            }

            public Builder SetTargetDirectory(string targetDirectory)
            {
                instance.TargetDirectory = targetDirectory;
                return this;
            }

            public Builder SetTargetDirectoryName(string targetDirectoryName)
            {
                instance.TargetDirectoryName = targetDirectoryName;
                return this;
            }

            public Builder SetCloseConnection(bool closeConnection)
            {
                instance.CloseConnection = closeConnection;
                return this;
            }

            public Builder SetCollectRootDirectory(bool collectRootDirectory)
            {
                instance.CollectRootDirectory = collectRootDirectory;
                return this;
            }

            public FolderIndexer Build()
            {
                return instance;
            }
        }

        /// <summary>
        /// ParentDirectoryID is NULL for top-level folders and for templates that sit in an
        /// uncollected root. CreationTime stores a Windows file time, as produced by ToFileTime.
        /// The directories and templates views give the tables the names DbLabelLoader reads.
        /// </summary>
        private static readonly string CREATE_STATEMENT = @"

CREATE TABLE LabelLibraryDirectories
(
	ID INTEGER NOT NULL PRIMARY KEY AUTOINCREMENT, 
    Name TEXT NULL,
    ParentDirectoryID INTEGER NULL, 
    FOREIGN KEY(ParentDirectoryID) REFERENCES LabelLibraryDirectories(ID)
);
CREATE INDEX IX_LL_DIRECTORIES_PARENT_DIRECTORY ON LabelLibraryDirectories (ParentDirectoryID);

CREATE TABLE LabelLibraryTemplates
(
	ID INTEGER NOT NULL PRIMARY KEY AUTOINCREMENT, 
    Name TEXT NULL,
	FullPath TEXT NULL,
    ParentDirectoryID INTEGER NULL, 
    SupplySKU TEXT NULL,
    SupplyWidth REAL NULL,
	LabelLength REAL NULL, 
	CreationTime INTEGER NULL, 
	Thumbnail BLOB NULL,
	OrientationID INTEGER NULL,
    FOREIGN KEY(ParentDirectoryID) REFERENCES LabelLibraryDirectories(ID)
);
CREATE INDEX IX_LL_TEMPLATE_PARENT_DIRECTORY ON LabelLibraryTemplates (ParentDirectoryID);

CREATE VIEW directories AS
SELECT ID AS id, Name AS name, ParentDirectoryID AS directory FROM LabelLibraryDirectories;

CREATE VIEW templates AS
SELECT ID AS id, Name AS name, FullPath AS full_path, SupplySKU AS supply_id, SupplyWidth AS template_width, LabelLength AS template_height,
OrientationID AS supply_orientation, CreationTime AS modified, Thumbnail AS image, ParentDirectoryID AS directory FROM LabelLibraryTemplates;



";

        /// <summary>
        /// ParentDirectoryID is compared with IS rather than =, so a NULL parent matches NULL and
        /// top-level folders are found again; = would never match NULL, and each call would insert
        /// a duplicate. The INSERT runs only when no row with this name and parent exists, and the
        /// SELECT then returns the ID, new or old, so one ExecuteScalar gets or creates the
        /// directory.
        /// </summary>
        private static readonly string GET_OR_INSERT_DIRECTORY = @"

INSERT INTO LabelLibraryDirectories (Name, ParentDirectoryID)
SELECT @Name, @ParentDirectoryID WHERE NOT EXISTS(SELECT 1 FROM LabelLibraryDirectories WHERE Name = @Name AND ParentDirectoryID IS @ParentDirectoryID);

SELECT ID from LabelLibraryDirectories WHERE Name = @Name AND ParentDirectoryID IS @ParentDirectoryID;

";

        /// <summary>
        /// One row per template file. The nine parameters are bound once in the constructor and
        /// refilled by insertTemplate for each row.
        /// </summary>
        private static readonly string INSERT_TEMPLATE = @"

INSERT INTO LabelLibraryTemplates
(ParentDirectoryID, Name, FullPath, SupplySKU, SupplyWidth, LabelLength, OrientationID, Thumbnail, CreationTime)
VALUES 
(@ParentDirectoryID, @Name, @FullPath, @SupplySKU, @SupplyWidth, @LabelLength, @OrientationID, @Thumbnail, @CreationTime)
;

";
        private DbConnection connection;
        private ILoggerFacade logger;

        /// <summary>
        /// Commands are created on the connection once and reused for every row; only parameter
        /// values change per call. The orientation table maps an orientation name to the ID stored
        /// in OrientationID, for example Landscape to 2.
        /// </summary>
        private FolderIndexer(DbConnection connection, ILoggerFacade logger)
        {
            this.connection = connection;
            this.logger = logger;

            getOrInsertDirectoryCommand = connection.CreateCommand();
            getOrInsertDirectoryCommand.CommandText = GET_OR_INSERT_DIRECTORY;
            insertTemplateCommand = connection.CreateCommand();
            insertTemplateCommand.CommandText = INSERT_TEMPLATE;

            getOrInsertDirectoryCommand_name = DbUtils.AddParameter(getOrInsertDirectoryCommand, "@Name", DbType.AnsiString);
            getOrInsertDirectoryCommand_parentDirectoryID = DbUtils.AddParameter(getOrInsertDirectoryCommand, "@ParentDirectoryID", DbType.Int64);

            insertTemplateCommand_name = DbUtils.AddParameter(insertTemplateCommand, "@Name", DbType.AnsiString);
            insertTemplateCommand_fullPath = DbUtils.AddParameter(insertTemplateCommand, "@FullPath", DbType.AnsiString);
            insertTemplateCommand_parentDirectoryID = DbUtils.AddParameter(insertTemplateCommand, "@ParentDirectoryID", DbType.Int64);
            insertTemplateCommand_supplySKU = DbUtils.AddParameter(insertTemplateCommand, "@SupplySKU", DbType.AnsiString);
            insertTemplateCommand_supplyWidth = DbUtils.AddParameter(insertTemplateCommand, "@SupplyWidth", DbType.Double);
            insertTemplateCommand_labelLength = DbUtils.AddParameter(insertTemplateCommand, "@LabelLength", DbType.Double);
            insertTemplateCommand_creationTime = DbUtils.AddParameter(insertTemplateCommand, "@CreationTime", DbType.Int64);
            insertTemplateCommand_thumbnail = DbUtils.AddParameter(insertTemplateCommand, "@Thumbnail", DbType.Binary);
            insertTemplateCommand_orientationID = DbUtils.AddParameter(insertTemplateCommand, "@OrientationID", DbType.Int32);


            OrientationLookup = new Dictionary<string, int>
                {
                    {"Portrait", 1 },
                    {"Landscape", 2 },
                    {"ReversePortrait", 3 },
                    {"ReverseLandscape", 4 },
                };
        }

        /// <summary>
        /// Folder to crawl. It must be set before Index, which builds a DirectoryInfo from it; a
        /// null value makes that constructor throw.
        /// </summary>
        public string TargetDirectory { get; set; }

        /// <summary>
        /// Name stored for the root directory row. When it is null, Index uses the folder's own
        /// name.
        /// </summary>
        public string TargetDirectoryName { get; set; }

        public bool CloseConnection { get; set; } = true;

        /// <summary>
        /// When false, no row is written for the root folder. Its subfolders then become top-level
        /// with a NULL parent, and its own templates get a NULL ParentDirectoryID.
        /// </summary>
        public bool CollectRootDirectory { get; set; } = true;

        public DbConnection Connection
        {
            get { return connection; }
        }

        /// <summary>
        /// Runs the whole crawl in one transaction, and the commit happens only after every folder
        /// and file is processed. An exception, such as an unknown template version, leaves the
        /// transaction disposed without a commit, so the tables keep their prior rows; in that case
        /// the connection is also not closed here.
        /// </summary>
        public void Index()
        {
            logger.Log("Creating label library using folder indexer.", Category.Debug, Priority.Low);

            using (var trx = connection.BeginTransaction())
            {
                // The commands are bound again to the connection and this transaction on every
                // run, because each call opens a new transaction.
                getOrInsertDirectoryCommand.Connection = connection;
                getOrInsertDirectoryCommand.Transaction = trx;
                insertTemplateCommand.Connection = connection;
                insertTemplateCommand.Transaction = trx;

                var dinfo = new DirectoryInfo(TargetDirectory);
                // Example: a TargetDirectory ending in a folder named Labels, with no
                // TargetDirectoryName set, stores the root row as Labels with a NULL parent.
                recursive(dinfo, TargetDirectoryName ?? dinfo.Name, null, CollectRootDirectory);
                trx.Commit();
            }
            if (CloseConnection)
                connection.Close();

            logger.Log("Label library creation completed.", Category.Debug, Priority.Low);
        }

        /// <summary>
        /// Row values for one template. ParentDirectoryID stays settable because recursive assigns
        /// it after the object is built, while the file values are fixed at construction.
        /// </summary>
        public class LabelLibraryTemplateDTO
        {
            public LabelLibraryTemplateDTO(
                string name,
                string fullPath,
                string supplySKU,
                decimal? supplyWidth,
                decimal? labelLength,
                int orientationID,
                byte[] thumbnail,
                long creationTime
                )
            {
                Name = name;
                FullPath = fullPath;
                SupplySKU = supplySKU;
                SupplyWidth = supplyWidth;
                LabelLength = labelLength;
                OrientationID = orientationID;
                Thumbnail = thumbnail;
                CreationTime = creationTime;
            }

            public long ID { get; set; }
            public long? ParentDirectoryID { get; set; }

            public string Name { get; private set; }
            public string FullPath { get; private set; }
            public string SupplySKU { get; private set; }
            public decimal? SupplyWidth { get; private set; }
            public decimal? LabelLength { get; private set; }
            public int OrientationID { get; private set; }
            public byte[] Thumbnail { get; private set; }
            public long CreationTime { get; private set; }
        }

        /// <summary>
        /// Depth-first: subfolders are handled before the files of this folder. The directory row
        /// is written before the existence and access check, so a missing or unreadable folder
        /// still gets a row but nothing beneath it. When isCurrentDirectory is false,
        /// currentDirectoryID stays null and is passed down as the parent.
        /// </summary>
        private void recursive(DirectoryInfo folder, string folderName, long? parentDirectoryID, bool isCurrentDirectory)
        {
            long? currentDirectoryID = null;
            if (isCurrentDirectory)
            {
                getOrInsertDirectoryCommand_name.Value = folderName;
                getOrInsertDirectoryCommand_parentDirectoryID.Value = parentDirectoryID;
                // ExecuteScalar returns the ID from the second statement. The cast expects a
                // 64-bit integer, which SQLite returns for an INTEGER column.
                currentDirectoryID = (long)getOrInsertDirectoryCommand.ExecuteScalar();
            }

            logger.Log($"Crawling folder '{folder.FullName}'.", Category.Debug, Priority.Low);

            if (!folder.Exists || !CurrentUserSecurity.Instance.HasAccess(folder, FileSystemRights.Read))
            {
                logger.Log($"Access denied to folder '{folder.FullName}'.", Category.Warn, Priority.Low);
                return;
            }

            foreach (var folderInfo in folder.EnumerateDirectories())
                recursive(folderInfo, folderInfo.Name, currentDirectoryID, true);

            // Only existing files whose extension appears in TemplateFileInfo.AllowedExtensions,
            // compared ignoring case, are read. A file that cannot be opened is logged and skipped
            // without stopping the run.
            foreach (var fileInfo in folder.EnumerateFiles().Where(c => c.Exists && TemplateFileInfo.AllowedExtensions.Contains(c.Extension, StringComparer.InvariantCultureIgnoreCase)))
            {
                logger.Log($"Crawling file '{fileInfo.FullName}'.", Category.Debug, Priority.Low);

                TemplateFileInfo templateFileInfo;
                if (!TemplateFileInfo.TryOpenFile(fileInfo, out templateFileInfo))
                {
                    logger.Log($"Unable to open template file '{fileInfo.FullName}' for indexing.", Category.Warn, Priority.Low);
                    continue;
                }

                var dto = createLabelLibraryTemplateObject(fileInfo, templateFileInfo);
                // Templates in an uncollected root get a NULL parent, like top-level directories.
                dto.ParentDirectoryID = currentDirectoryID;

                insertTemplate(dto);
            }


        }

        private void insertTemplate(LabelLibraryTemplateDTO dto)
        {
            insertTemplateCommand_parentDirectoryID.Value = dto.ParentDirectoryID;
            insertTemplateCommand_name.Value = dto.Name;
            insertTemplateCommand_fullPath.Value = dto.FullPath;
            insertTemplateCommand_supplySKU.Value = dto.SupplySKU;
            insertTemplateCommand_supplyWidth.Value = dto.SupplyWidth;
            insertTemplateCommand_labelLength.Value = dto.LabelLength;
            insertTemplateCommand_orientationID.Value = dto.OrientationID;
            insertTemplateCommand_thumbnail.Value = dto.Thumbnail;
            insertTemplateCommand_creationTime.Value = dto.CreationTime;
            insertTemplateCommand.ExecuteNonQuery();
        }


        /// <summary>
        /// Dispatches on the format version. Any version other than 1 or 2 throws, which ends Index
        /// without committing.
        /// </summary>
        private LabelLibraryTemplateDTO createLabelLibraryTemplateObject(FileInfo fileInfo, TemplateFileInfo templateFileInfo)
        {

            if (templateFileInfo.Version == 2)
            {
                return document2(fileInfo, templateFileInfo.Document);
            }
            if (templateFileInfo.Version == 1)
            {
                return document1(fileInfo, templateFileInfo.Document);
            }
            throw new InvalidOperationException();
        }

        /// <summary>
        /// Version 2 files carry the SKU and length in their metadata and may embed a Base64
        /// thumbnail element under the root. No width is read, so SupplyWidth is null. The
        /// orientation enum's name picks the ID, for example ReversePortrait gives 3; a name
        /// outside the four keys throws KeyNotFoundException.
        /// </summary>
        private LabelLibraryTemplateDTO document2(FileInfo fileInfo, XDocument document)
        {
            var metadata = BrarelioLabelMetadata.FromContext(new XmlDeserializationContext(null, null, document));
            byte[] thumbnail = null;
            {
                XElement element = document.Root.Element(XName.Get("Thumbnail", "http://www.dorsalia.com/schemas/tac/2015"));
                if (element != null)
                {
                    thumbnail = Convert.FromBase64String(element.Value);
                }
            }

            // The creation time is converted to a Windows file time so it fits the INTEGER
            // CreationTime column.
            return new LabelLibraryTemplateDTO(fileInfo.Name, fileInfo.FullName, metadata.SupplySKU, null, metadata.LabelLength, OrientationLookup[metadata.Orientation.ToString()], thumbnail, fileInfo.CreationTime.ToFileTime());

        }

        /// <summary>
        /// Version 1 files give width and length but no SKU. The thumbnail comes from a sibling
        /// file, if present, named by replacing the extension, so label.xml becomes
        /// label.xml2.thumb.
        /// </summary>
        private LabelLibraryTemplateDTO document1(FileInfo fileInfo, XDocument document)
        {
            var metadata = TacLabelMetadata.Read(new TacDeserializationContext(null, document));
            byte[] thumbnail = null;

            var guessedThumbnailPath = Path.ChangeExtension(fileInfo.FullName, ".xml2.thumb");
            if (File.Exists(guessedThumbnailPath))
                thumbnail = File.ReadAllBytes(guessedThumbnailPath);

            return new LabelLibraryTemplateDTO(fileInfo.Name, fileInfo.FullName, null, metadata.SupplyWidth, metadata.LabelLength,
                OrientationLookup[metadata.Orientation.ToString()],
                thumbnail, fileInfo.CreationTime.ToFileTime());
        }

        /// <summary>
        /// Created in the constructor and bound to a transaction in Index.
        /// </summary>
        private DbCommand getOrInsertDirectoryCommand;
        private DbCommand insertTemplateCommand;

        private DbParameter getOrInsertDirectoryCommand_name;
        private DbParameter getOrInsertDirectoryCommand_parentDirectoryID;

        private DbParameter insertTemplateCommand_name;
        private DbParameter insertTemplateCommand_fullPath;
        private DbParameter insertTemplateCommand_parentDirectoryID;
        private DbParameter insertTemplateCommand_supplySKU;
        private DbParameter insertTemplateCommand_supplyWidth;
        private DbParameter insertTemplateCommand_labelLength;
        private DbParameter insertTemplateCommand_orientationID;
        private DbParameter insertTemplateCommand_thumbnail;
        private DbParameter insertTemplateCommand_creationTime;

        /// <summary>
        /// Keys are orientation enum names; values are the IDs written to OrientationID.
        /// </summary>
        private Dictionary<string, int> OrientationLookup;

    }
}
