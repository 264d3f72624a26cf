/*
 * Settings of the relay, kept as JSON with enums written by name: the directories to watch, the
 * senders, and which watcher feeds which sender. Load and Save are static, so an AppConfiguration
 * holds no path of its own. Default marks an object built because loading failed, and it is never
 * written to the file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using BraviRa.Objects.Models.Configurations.Directories;
using BraviRa.Objects.Models.Configurations.Interfaces;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace BraviRa.Objects.Models.Configurations
{
    public class AppConfiguration : IAppConfiguration
    {
        private const string SharedConfigurationName = "DTIQFileRelayConfiguration.json";
        private const string LocalConfigurationName = "IXVEVOFileRelayConfiguration.json";

        #region Public Properties

        /// <summary>
        /// The initializers give empty collections when the JSON has no such key or for the Default
        /// configuration; an explicit null in the JSON replaces them with null.
        /// </summary>
        public List<WatcherDirectory> Directories { get; set; } = new List<WatcherDirectory>();

        public Outputs Outputs { get; set; } = new Outputs();

        public Dictionary<string, List<string>> Assignments { get; set; } = new Dictionary<string, List<string>>();

        public bool IncrementalSending { get; set; }

        public bool ValidateConfiguration { get; set; }

        /// <summary>
        /// 5 minutes when the JSON gives no value.
        /// </summary>
        public int FaildFileRetryDelay { get; set; } = 5;

        /// <summary>
        /// Never written, and a configuration read successfully keeps it false.
        /// </summary>
        [JsonIgnore]
        public bool Default { get; private set; }

        #endregion

        #region Public Methods

        /// <summary>
        /// Looks where the wizard looks: the file one folder above the application folder first,
        /// then the one beside it. Without a readable file the configuration is Default.
        /// </summary>
        public static AppConfiguration Load()
        {
            var baseDirectory = AppDomain.CurrentDomain.BaseDirectory;
            // GetFullPath resolves the "..": with the application in C:\Relay\bin\ the shared file
            // is looked for as C:\Relay\DTIQFileRelayConfiguration.json.
            var sharedPath = Path.GetFullPath(Path.Combine(baseDirectory, "..", SharedConfigurationName));

            // The local path is passed on without checking that it exists; if it is missing too,
            // ReadAllText throws and Load returns Default.
            return Load(File.Exists(sharedPath) ? sharedPath : Path.Combine(baseDirectory, LocalConfigurationName));
        }

        public static AppConfiguration Load(string path)
        {
            try
            {
                var configuration = JsonConvert.DeserializeObject<AppConfiguration>(File.ReadAllText(path), new StringEnumConverter());
                // A file holding just null deserializes to null and falls through to Default, like
                // a parse error.
                if (configuration != null)
                    return configuration;
            }
            catch (Exception e)
            {
                Logger.Logger.Error("Cannot load configuration from {ConfigurationPath}: {Reason}", path, e.Message);
            }

            return new AppConfiguration { Default = true };
        }

        public static void Save(IAppConfiguration configuration, string path)
        {
            // Overwrites the file; an I/O error is not caught here and reaches the caller, unlike
            // in Load.
            File.WriteAllText(path, JsonConvert.SerializeObject(configuration, Formatting.Indented, new StringEnumConverter()));
        }

        #endregion
    }
}
