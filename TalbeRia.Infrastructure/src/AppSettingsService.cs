/*
 * Loads application settings from a JSON file in the roaming app data folder, caches them, and
 * writes them back with change notification. GetSettings reads the file on its first call and
 * keeps the result in _settings. UpdateSettings serializes a new value, replaces the cache, and
 * publishes ApplicationSettingsUpdatedEvent so subscribers see the change. Reading and writing
 * share one serializer that indents output, writes enums as names and can fill non-public setters.
 */
using TalbeRia.Infrastructure.Events;
using TalbeRia.Infrastructure.Model;

using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Serialization;

using Prism.Events;
using Prism.Logging;

using System;
using System.IO;
using System.Reflection;

namespace TalbeRia.Infrastructure
{
    /// <summary>
    /// Provides application settings.
    /// </summary>
    public class AppSettingsService : IAppSettingsService
    {
        /// <summary>
        /// Null until the first GetSettings call or an UpdateSettings call with a new value; after
        /// that, both methods compare against it and return it.
        /// </summary>
        private IApplicationSettings _settings;
        private FileInfo _settingsFile;
        private JsonSerializer _serializer;
        private IEventAggregator _eventAggregator;
        private ILoggerFacade _logger;

        public class PrivateSetterContractResolver : DefaultContractResolver
        {
            protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
            {
                var property = base.CreateProperty(member, memberSerialization);

                if (property.Writable)
                {
                    return property;
                }

                // Json.NET does not treat a property with a private setter as writable, so its
                // access is widened here and deserialization can assign it. Fields, and get-only
                // properties with no setter at all, stay read-only.
                property.Writable = HasPrivateSetter(member);

                return property;
            }

            private static bool HasPrivateSetter(MemberInfo member)
            {
                // GetSetMethod with nonPublic true also returns private and internal setters. For
                // a member that is not a property, the cast yields null and the result is false.
                return (member as PropertyInfo)?.GetSetMethod(nonPublic: true) != null;
            }
        }

        /// <summary>
        /// Constructs a new instance.
        /// </summary>
        /// <param name="eventAggregator"></param>
        /// <param name="logger"></param>
        public AppSettingsService(IEventAggregator eventAggregator, ILoggerFacade logger)
        {
            _eventAggregator = eventAggregator;
            _logger = logger;

            // The file sits directly in the folder built from the special ApplicationData folder
            // plus the company and product folder names.
            var fileLocation = Path.Combine(ApplicationDirectories.AppDataRoaming, "config.json");
            _settingsFile = new FileInfo(fileLocation);

            _serializer = new JsonSerializer
            {
                Formatting = Formatting.Indented
            };
            // Passing true writes enum values as camel-cased names instead of numbers.
            _serializer.Converters.Add(new StringEnumConverter(true));
            _serializer.ContractResolver = new PrivateSetterContractResolver();
        }

        /// <summary>
        /// Gets application settings.
        /// </summary>
        public IApplicationSettings GetSettings()
        {
            // Read never returns null, so after the first call the file is not read again; later
            // changes reach the cache only through UpdateSettings.
            if (_settings == null)
            {
                _settings = Read();
            }

            return _settings;
        }

        /// <summary>
        /// Saves updated application settings.
        /// </summary>
        /// <param name="settings"></param>
        public void UpdateSettings(IApplicationSettings settings)
        {
            // Returns without writing or publishing when the value equals the cached one, so
            // saving unchanged settings raises no event.
            if (settings == null || settings.Equals(_settings))
            {
                return;
            }

            try
            {
                // CreateText fails when the folder is missing, so the folder is created first.
                if (!Directory.Exists(_settingsFile.DirectoryName))
                {
                    Directory.CreateDirectory(_settingsFile.DirectoryName);
                }

                // CreateText truncates any existing file, so the whole object is rewritten on
                // every save.
                using (var streamWriter = _settingsFile.CreateText())
                {
                    using (JsonWriter jsonWriter = new JsonTextWriter(streamWriter))
                    {
                        _serializer.Serialize(jsonWriter, settings);
                    }
                }
            }
            catch (Exception ex)
            {
                _logger.Log(
                    $"Unable to write application settings file {_settingsFile.FullName}. Message: {ex}",
                    Category.Exception,
                    Priority.Medium);
            }

            // Runs whether or not the write succeeded, since the catch only logs; the new settings
            // are cached and announced either way.
            _settings = settings;

            _eventAggregator.GetEvent<ApplicationSettingsUpdatedEvent>().Publish(settings);
        }

        private ApplicationSettings Read()
        {
            // A missing file yields the default settings without logging and without creating the
            // file.
            if (!_settingsFile.Exists)
            {
                return ApplicationSettings.Default;
            }

            ApplicationSettings settings = null;

            try
            {
                using (var streamReader = _settingsFile.OpenText())
                {
                    using (JsonReader jsonReader = new JsonTextReader(streamReader))
                    {
                        settings = _serializer.Deserialize<ApplicationSettings>(jsonReader);
                    }
                }

                _logger.Log($"Loaded {_settingsFile.FullName}.", Category.Debug, Priority.None);
            }
            catch (Exception ex)
            {
                _logger.Log(
                    $"Unable to read application settings file {_settingsFile.FullName}. Message: {ex}",
                    Category.Exception,
                    Priority.Medium);
            }

            // Falls back to the default both when reading throws and when the JSON deserializes to
            // null.
            return settings ?? ApplicationSettings.Default;
        }
    }
}
