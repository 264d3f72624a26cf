using BraviRa.Objects.Enums;

namespace BraviRa.Objects.Models.Configurations.Interfaces
{
    public interface IWatcherDirectory
    {
        string Name { get; set; }

        string Path { get; set; }

        string Filter { get; set; }

        bool IncludeSubdirectories { get; set; }

        bool Enabled { get; set; }

        WatcherType WatcherType { get; set; }

        int DeleteFilesAfterDays { get; set; }

        bool DeleteSentFiles { get; set; }

        ExpirationFiles RemoveOldAtStart { get; set; }
    }
}
