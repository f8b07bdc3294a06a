/*
 * Provides two test helpers: TestLogger keeps each log line as "category: message", and
 * SettingsFileScope removes config.json from roaming app data for a test, then on Dispose restores
 * the saved bytes or deletes whatever the test wrote.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Prism.Logging;
using TalbeRia.Infrastructure;

namespace TalbeRia.Tests.Infrastructure
{
    /// <summary>Keeps what the services log.</summary>
    public class TestLogger : ILoggerFacade
    {
        public List<string> Messages { get; } = new List<string>();

        public void Log(string message, Category category, Priority priority) => Messages.Add(category + ": " + message);
    }

    /// <summary>Puts back the user's settings file (config.json) that a test overwrote.</summary>
    public sealed class SettingsFileScope : IDisposable
    {
        private readonly byte[] saved;

        public SettingsFileScope()
        {
            Path = System.IO.Path.Combine(ApplicationDirectories.AppDataRoaming, "config.json");
            // Null records that no file existed, which tells Dispose to delete instead of restore.
            saved = File.Exists(Path) ? File.ReadAllBytes(Path) : null;
            File.Delete(Path);
        }

        public string Path { get; }

        public void Dispose()
        {
            if (saved != null)
                File.WriteAllBytes(Path, saved);
            else
                File.Delete(Path);
        }
    }
}
