/*
 * Watcher contract: read directory content, stop, and report running state as bool.
 */
namespace BraviRa.Watchers.Interfaces
{
    public interface IFileWatcher
    {
        void ReadDirectoryContent();
        void Stop();
        bool IsRunning();
    }
}
