/*
 * The part of a directory's settings that says which files to watch.
 */
namespace BraviRa.Objects.Models.Configurations.Interfaces
{
    public interface IWatcherDirectory
    {
        string Path { get; }

        string Filter { get; }

        bool IncludeSubdirectories { get; }
    }
}
