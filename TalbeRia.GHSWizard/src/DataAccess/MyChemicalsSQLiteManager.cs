using IQToolkit;
using IQToolkit.Data;
using IQToolkit.Data.Common;
using IQToolkit.Data.Mapping;
using IQToolkit.Data.SQLite;
using Prism.Logging;
using System;
using System.Data.SQLite;
using System.Security.AccessControl;
using System.Security.Principal;
using TalbeRia.GHSWizard.Properties;

namespace TalbeRia.GHSWizard.DataAccess
{
    /// <summary>
    /// Contains methods to work with a My Chemicals database.
    /// </summary>
    public class MyChemicalsSQLiteManager : IMyChemicalsManager
    {
        /// <summary>
        /// An instance that allows to log into a log file.
        /// </summary>
        private ILoggerFacade logger;

        /// <summary>
        /// Stores the file path to the My Chemicals database.
        /// </summary>
        private readonly string databaseFilePath;

        /// <summary>
        /// The database access implementation.
        /// </summary>
        private MyChemicalsDb myChemicalsDb;

        /// <summary>
        /// Creates an instance of this class for working with a My Chemicals database.
        /// </summary>
        /// <param name="logger">An instance that allows to log into a log file.</param>
        /// <param name="dbFilePath">The file path to the My Chemicals database.</param>
        public MyChemicalsSQLiteManager(ILoggerFacade logger, string dbFilePath)
        {
            // A null logger is allowed, because every log call goes through the null-conditional
            // operator.
            this.logger = logger;
            this.databaseFilePath = dbFilePath;
        }

        /// <summary>
        /// Gets an instance to work with the My Chemicals database.
        /// </summary>
        public MyChemicalsDb GetContext()
        {
            // The context is created once and reused. Later calls return the same instance, and no
            // lock is taken.
            if (myChemicalsDb == null)
            {
                var provider = this.CreateDbProvider();
                myChemicalsDb = new MyChemicalsDb(provider);
            }
            return myChemicalsDb;
        }

        /// <summary>
        /// Creates a database access provider for the My Chemicals database.
        /// </summary>
        /// <returns>A database access provider.</returns>
        private DbEntityProvider CreateDbProvider()
        {
            logger?.Log(String.Format(StringResources.MyChemicalsSQLiteManagerAccessDBMessage, databaseFilePath), Prism.Logging.Category.Info, Priority.None);
            // The schema is created only when the file is missing. An existing file is opened as
            // it is, without any check of its schema.
            if (!System.IO.File.Exists(databaseFilePath))
            {
                this.CreateDatabaseFile();
               logger?.Log(StringResources.MyChemicalsSQLiteManagerCreateDBMessage, Prism.Logging.Category.Info, Priority.None);
            }
            // The mapping is built from MyChemicalsDb attributes, so that type defines which
            // tables and columns this database exposes.
            return DbEntityProvider.From(typeof(SQLiteQueryProvider), databaseFilePath, new AttributeMapping(typeof(MyChemicalsDb)), QueryPolicy.Default);
        }

        /// <summary>
        /// Creates the file for the local My Chemicals database.
        /// </summary>
        private void CreateDatabaseFile()
        {
            // Make sure the target path exists
            var fi = new System.IO.FileInfo(databaseFilePath);
            // Directory is the parent folder of the database file. This code assumes the path has
            // a parent, so a root-only path cannot be used here.
            var diDB = fi.Directory;
            if (!diDB.Exists)
            {
                diDB.Create();
                // Permissions are changed only when this code creates the folder. A folder that
                // already exists keeps its current access rules.
                var dirSecurity = diDB.GetAccessControl();
                using (WindowsIdentity curWindowsIdentity = WindowsIdentity.GetCurrent())
                {
                    // Grants full control to the Domain Users group of the current account's
                    // domain, so other local users can share the file. AccountDomainSid is the
                    // domain part of the current user's SID.
                    var sid = new SecurityIdentifier(WellKnownSidType.AccountDomainUsersSid, curWindowsIdentity.User.AccountDomainSid);
                    // With ContainerInherit, ObjectInherit and NoPropagateInherit, the rule
                    // reaches the files and folders directly inside this folder, and is not passed
                    // further down.
                    dirSecurity.AddAccessRule(
                        new FileSystemAccessRule(sid, FileSystemRights.FullControl,
                        InheritanceFlags.ContainerInherit | InheritanceFlags.ObjectInherit,
                        PropagationFlags.NoPropagateInherit, AccessControlType.Allow));
                }

                diDB.SetAccessControl(dirSecurity);
            }

            // This creates an empty database file. The schema script below then fills it with
            // tables.
            SQLiteConnection.CreateFile(databaseFilePath);
            // Open connection and create DB schema
            using (var conn = new SQLiteConnection(
                string.Format("Data Source={0}; Pooling=True; Max Pool Size=100;", databaseFilePath)).OpenAndReturn())
            using (var createDbCmd = new SQLiteCommand(Resources.MyChemicalsSQLiteSchema, conn))
            {
                // The whole schema resource runs as one command. If the script fails partway, the
                // file remains on disk, and the next start skips creation because the file exists.
                createDbCmd.ExecuteNonQuery();
            }
        }
    }
}
