namespace TalbeRia.App
{
    using TalbeRia.Infrastructure;
    using System;
    using System.IO;
    using System.Linq;

    /// <summary>
    /// Moves files left in the old labels folder to their new application data folders; runs once
    /// per start, before the bootstrapper.
    /// </summary>
    public class Migration
    {
        public static void Run()
        {
            // Only the index file is migrated here; the import file stays where it is.
            FileInfo oldIndexFileInfo = new FileInfo(Path.Combine(ApplicationDirectories.DefaultMyLabels, Constants.ApplicationIndexFileName)); // old index file location
            if (oldIndexFileInfo.Exists)
            {
                // migration of "Labels and Databases - Index.xml" only - "Import.xml" file will be retaining their old location
                oldIndexFileInfo.Attributes = FileAttributes.Normal;
                // The attributes are reset first so a read-only file can still be moved or
                // deleted.
                string newIndexFile = Path.Combine(ApplicationDirectories.AppDataRoaming, Constants.ApplicationIndexFileName);

                if (!Directory.Exists(ApplicationDirectories.AppDataRoaming))
                {
                    Directory.CreateDirectory(ApplicationDirectories.AppDataRoaming);
                }

                // An index already at the new place wins; the old copy is then deleted, never
                // merged.
                if (!File.Exists(newIndexFile))
                {
                    // move only if it doesn't exist
                    oldIndexFileInfo.MoveTo(newIndexFile);
                }
                else
                {
                    oldIndexFileInfo.Delete();
                }
            }

            // migrate httpLogs, if exist:
            DirectoryInfo oldLogsFolderInfo = new DirectoryInfo(Path.Combine(ApplicationDirectories.DefaultMyLabels, Constants.DirectoryMyLogsName));
            // Only the HTTP log is migrated; the error text file stays in the old logs folder.
            FileInfo oldHttpLogInfo = new FileInfo(Path.Combine(oldLogsFolderInfo.FullName, Constants.HttpLogFileName));
            if (oldHttpLogInfo.Exists)
            {
                // migration of "httpErrorLog.xml" only - "Error.txt" file will be retaining their old location
                string newHttpLogDst = Path.Combine(ApplicationDirectories.AppDataCommon, Constants.HttpLogFileName);

                if (!Directory.Exists(ApplicationDirectories.AppDataCommon))
                {
                    Directory.CreateDirectory(ApplicationDirectories.AppDataCommon);
                }

                // An existing HTTP log at the destination is kept and the old one deleted.
                if (!File.Exists(newHttpLogDst))
                {
                    // move only if it doesn't exist
                    oldHttpLogInfo.MoveTo(newHttpLogDst);
                }
                else
                {
                    oldHttpLogInfo.Delete();
                }

                // The old logs folder is removed only when nothing is left in it, so other log
                // files keep it alive.
                if (oldLogsFolderInfo.Exists && !oldLogsFolderInfo.EnumerateFileSystemInfos().Any())
                {
                    // empty, remove
                    oldLogsFolderInfo.Delete();
                }
            }
        }
    }
}
