/*
 * Creates the custom supplies SQLite database on first use and hands out one shared context over
 * it. GetContext builds the context lazily through InitializeProvider, which runs CreateDatabase
 * only when the file is missing. That way the folder, its access rule, the file and the schema all
 * exist before the IQToolkit provider opens the path. The mapping is read from the attributes on
 * CustomSuppliesDB.
 */
using System.IO;
using IQToolkit.Data;
using IQToolkit.Data.Common;
using IQToolkit.Data.Mapping;
using IQToolkit.Data.SQLite;
using Prism.Logging;

namespace TalbeRia.Infrastructure.DataAccess
{
	/// <summary>
	/// Manager class that creates the custom supplies database and provides its context.
	/// </summary>
	public class CustomSuppliesSQLiteManager : ICustomSuppliesSQLiteManager
	{
		private ILoggerFacade _logger;

		private readonly string _dbFilePath;

		/// <summary>
		/// Null until the first GetContext call; after that, every call returns this same instance.
		/// </summary>
		private CustomSuppliesDB _dbContext;

		/// <summary>
		/// Creates a new instance of the <see cref="CustomSuppliesSQLiteManager"/> class.
		/// </summary>
		/// <param name="logger">The logger object.</param>
		/// <param name="dbFilePath">Full path to the database file.</param>
		public CustomSuppliesSQLiteManager(ILoggerFacade logger, string dbFilePath)
		{
			_logger = logger;
			_dbFilePath = dbFilePath;
		}

		/// <summary>
		/// Gets the database context.
		/// </summary>
		/// <returns></returns>
		public CustomSuppliesDB GetContext()
		{
			if (_dbContext == null)
			{
				var provider = InitializeProvider();
				_dbContext = new CustomSuppliesDB(provider);
			}

			return _dbContext;
		}

		private DbEntityProvider InitializeProvider()
		{
			_logger?.Log($"Initializing database provider for \"{_dbFilePath}\"", Category.Info, Priority.None);

			// The schema script runs only when the file is absent; an existing file, even an empty
			// one, is opened as it stands.
			if (!File.Exists(_dbFilePath))
			{
				CreateDatabase();

				_logger?.Log("Generating tables.", Category.Info, Priority.None);
			}

			return DbEntityProvider.From(
				typeof(SQLiteQueryProvider), _dbFilePath, new AttributeMapping(typeof(CustomSuppliesDB)), QueryPolicy.Default);
		}

		private void CreateDatabase()
		{
			var dbFile = new FileInfo(_dbFilePath);
			var directory = dbFile.Directory;
			// The access rule below is added only to a folder created here; a folder that already
			// exists keeps its permissions.
			if (!directory.Exists)
			{
				directory.Create();

				// Create Writing Rules to enable Apps to save there.
				var dSecurity = directory.GetAccessControl();

				using (var currentIdentity = System.Security.Principal.WindowsIdentity.GetCurrent())
				{
					var sid = new System.Security.Principal.SecurityIdentifier(
						System.Security.Principal.WellKnownSidType.AccountDomainUsersSid, currentIdentity.User.AccountDomainSid);

					// Grants full control to the domain users group of the current account's
					// domain. The inherit flags pass the rule to files and subfolders directly
					// inside, and NoPropagateInherit stops it from going further down.
					dSecurity.AddAccessRule(new System.Security.AccessControl.FileSystemAccessRule(
						sid,
						System.Security.AccessControl.FileSystemRights.FullControl,
						System.Security.AccessControl.InheritanceFlags.ContainerInherit |
						System.Security.AccessControl.InheritanceFlags.ObjectInherit,
						System.Security.AccessControl.PropagationFlags.NoPropagateInherit,
						System.Security.AccessControl.AccessControlType.Allow));
				}

				directory.SetAccessControl(dSecurity);
			}

			// CreateFile writes an empty database file, and the whole schema resource then runs
			// against it as a single command.
			System.Data.SQLite.SQLiteConnection.CreateFile(_dbFilePath);

			// Create Schema

			using (var conn = new System.Data.SQLite.SQLiteConnection($"Data Source={_dbFilePath}").OpenAndReturn())
			{
				using (var command = new System.Data.SQLite.SQLiteCommand(Properties.Resources.SQLite_Schema, conn))
				{
					command.ExecuteNonQuery();
				}
			}
		}
	}
}
