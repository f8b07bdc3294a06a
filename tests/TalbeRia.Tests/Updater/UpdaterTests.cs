/*
 * Checks that the updater hands each existing update file to the installer in the given order and
 * then deletes it, and that it returns false when there is nothing to install. The first test
 * builds a private TEMP folder with a copy of the installer in a TalbeRia subfolder, then reads
 * the installer's log back from there.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using TalbeRia.Updater;
using Xunit;

namespace TalbeRia.Tests.Updater
{
    public class UpdaterTests
    {
        [Fact]
        public async Task EachUpdateFileIsHandedToTheInstallerAndThenDeleted()
        {
            var temp = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            var installerDir = Directory.CreateDirectory(Path.Combine(temp, "TalbeRia")).FullName;
            File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "TalbeRia.Installer.exe"), Path.Combine(installerDir, "TalbeRia.Installer.exe"));
            // Points TEMP at the new folder for the whole test process, so the installer copy sits
            // in its TalbeRia subfolder.
            Environment.SetEnvironmentVariable("TEMP", temp);
            var files = new[] { Path.Combine(temp, "first.msi"), Path.Combine(temp, "second.zip") };
            foreach (var f in files) File.WriteAllText(f, "update");

            Assert.True(await new TalbeRia.Updater.Updater(files).InstallUpdates());

            // One log line per handed file, in the order given to the Updater: "first.msi", then
            // "second.zip".
            var handed = File.ReadAllLines(Path.Combine(installerDir, "TalbeRia.Installer.log"));
            Assert.Equal(2, handed.Length);
            Assert.Contains(files[0], handed[0]);
            Assert.Contains(files[1], handed[1]);
            Assert.DoesNotContain(files, File.Exists);
        }

        [Fact]
        public async Task NoExistingUpdateFileInstallsNothing()
        {
            Assert.False(await new TalbeRia.Updater.Updater(new[] { "missing.msi" }).InstallUpdates());
            // A null file list gives false, just as a list whose only file does not exist does.
            Assert.False(await new TalbeRia.Updater.Updater(null).InstallUpdates());
        }
    }
}
