/*
 * Settings of one watched directory as read from the configuration; the watchers take Path, Filter
 * and IncludeSubdirectories from it and report every file under Name as the watcher name.
 */
using BraviRa.Objects.Enums;
using BraviRa.Objects.Models.Configurations.Interfaces;

namespace BraviRa.Objects.Models.Configurations.Directories
{
    public class WatcherDirectory : IWatcherDirectory
    {
        public string Name { get; set; }

        public string Path { get; set; }

        /// <summary>
        /// Matches every file, including names without an extension, when the JSON gives no filter.
        /// </summary>
        public string Filter { get; set; } = "*.*";

        public bool IncludeSubdirectories { get; set; }

        public bool Enabled { get; set; }

        public WatcherType WatcherType { get; set; }

        /// <summary>
        /// A negative value keeps files forever, see StorageFile.IsOutdated.
        /// </summary>
        public int DeleteFilesAfterDays { get; set; } = -1;

        public bool DeleteSentFiles { get; set; }

        public ExpirationFiles RemoveOldAtStart { get; set; }
    }
}
