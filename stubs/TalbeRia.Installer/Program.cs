// Stand-in for the product's installer, TalbeRia.Installer.exe, which the updater and
// UpdateService start. There is no Windows Installer here: it installs nothing, records the
// command line it was handed in TalbeRia.Installer.log beside itself, and exits with 0.
using System;
using System.IO;

namespace TalbeRia.Installer
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            var log = Path.Combine(new FileInfo(typeof(Program).Assembly.Location).DirectoryName, "TalbeRia.Installer.log");
            File.AppendAllText(log, string.Join(" ", args) + Environment.NewLine);
            return 0;
        }
    }
}
