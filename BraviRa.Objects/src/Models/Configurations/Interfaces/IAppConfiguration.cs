using System.Collections.Generic;
using BraviRa.Objects.Models.Configurations.Directories;

namespace BraviRa.Objects.Models.Configurations.Interfaces
{
    public interface IAppConfiguration
    {
        List<WatcherDirectory> Directories { get; set; }

        Outputs Outputs { get; }

        /// <summary>
        /// Key => watcher name, Value => names of the senders that get its files.
        /// </summary>
        Dictionary<string, List<string>> Assignments { get; }

        bool IncrementalSending { get; set; }

        bool ValidateConfiguration { get; set; }

        /// <summary>
        /// Minutes before files that failed are processed again.
        /// </summary>
        int FaildFileRetryDelay { get; set; }

        /// <summary>
        /// True when no configuration file could be loaded.
        /// </summary>
        bool Default { get; }
    }
}
