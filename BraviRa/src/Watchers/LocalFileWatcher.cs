/*
 * Watches one directory through FileSystemWatcher and turns every reported path that is an
 * existing file into a WatcherFile for IStorageGuardian.Insert. The system raises events on
 * thread-pool threads, so Insert can run concurrently with itself and with ReadDirectoryContent.
 * Events start in the constructor; InitializeDirectoryContent then reports the files already there
 * with includeOld set, and Stop disposes the watcher, which can't be started again.
 */
using System.IO;
using BraviRa.Objects.Models.Configurations.Directories;
using BraviRa.Objects.Models.Entities;
using BraviRa.Services.Transfer;
using static BraviRa.Objects.Models.Logger.Logger;
using BraviRa.Watchers.Interfaces;

namespace BraviRa.Watchers
{
    /// <summary>
    /// Follows the directory's file system events and hands each new, changed or renamed file to
    /// the guardian.
    /// </summary>
    public class LocalFileWatcher : IFileWatcher
    {
        private readonly WatcherDirectory _directory;
        private readonly IStorageGuardian _guardian;
        private readonly FileSystemWatcher _watcher;

        public LocalFileWatcher(WatcherDirectory directory, IStorageGuardian guardian)
        {
            _directory = directory;
            _guardian = guardian;
            _watcher = new FileSystemWatcher(directory.Path, directory.Filter)
            {
                IncludeSubdirectories = directory.IncludeSubdirectories,
                NotifyFilter = NotifyFilters.FileName | NotifyFilters.LastWrite | NotifyFilters.Size
            };
            _watcher.Created += (_, e) => Insert(e.FullPath, false);
            _watcher.Changed += (_, e) => Insert(e.FullPath, false);
            // Reports the new name; deletions are not followed.
            _watcher.Renamed += (_, e) => Insert(e.FullPath, false);
            _watcher.Error += (_, e) => Error(e.GetException(), "Local watcher {WatcherName} error", directory.Name);
            // Events can arrive from here on, before InitializeDirectoryContent, so a file can
            // reach the guardian both from an event and from the initial read.
            _watcher.EnableRaisingEvents = true;
        }

        /// <summary>
        /// Hands over the files that were there before the watcher started.
        /// </summary>
        public void InitializeDirectoryContent()
        {
            ReadDirectoryContent();
        }

        public void ReadDirectoryContent()
        {
            var searchOption = _directory.IncludeSubdirectories ? SearchOption.AllDirectories : SearchOption.TopDirectoryOnly;
            // If the directory is missing, GetFiles throws and the exception reaches the caller,
            // while watcher errors only get logged.
            foreach (var path in Directory.GetFiles(_directory.Path, _directory.Filter, searchOption))
                Insert(path, true);
        }

        public void Stop()
        {
            _watcher.EnableRaisingEvents = false;
            _watcher.Dispose();
        }

        public bool IsRunning()
        {
            // Reflects only whether events are enabled, which turns false in Stop.
            return _watcher.EnableRaisingEvents;
        }

        private void Insert(string path, bool includeOld)
        {
            // File.Exists is false for directories and for paths already gone, so a created or
            // renamed folder and a file deleted before the event is handled are both skipped.
            if (File.Exists(path))
                _guardian.Insert(new WatcherFile { Path = path, WatcherName = _directory.Name }, includeOld);
        }
    }
}
