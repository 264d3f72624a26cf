/*
 * Keeps a path, watcher name and counter. CreateWatcherFile copies only the path and name into a
 * new WatcherFile marked not retrieved, leaving MaxReadAttempts at 3.
 */
namespace BraviRa.Objects.Models.Entities;

internal class WatcherFileInfo
{
    public string Path { get; set; }

    public string WatcherName { get; set; }

    public int Counter { get; set; }

    public WatcherFile CreateWatcherFile()
    {
        return new WatcherFile
        {
            Path = Path,
            WatcherName = WatcherName,
            IsRetrieved = false
        };
    }
}
