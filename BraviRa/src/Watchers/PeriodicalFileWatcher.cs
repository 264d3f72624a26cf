/*
 * Keeps each file's last write time and length in _known, and sends a file to
 * IStorageGuardian.Insert only when that pair is new. _scanned makes the files of the first
 * complete pass includeOld inserts. Scan runs ReadDirectoryContent on the watcher's own thread,
 * and a failed pass is logged and retried after the interval.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using BraviRa.Models.Contents.Interfaces;
using BraviRa.Objects.Models.Configurations.Directories;
using BraviRa.Objects.Models.Entities;
using BraviRa.Services.Transfer;
using static BraviRa.Objects.Models.Logger.Logger;
using BraviRa.Watchers.Interfaces;

namespace BraviRa.Watchers
{
    /// <summary>
    /// Scans the directory every few seconds and hands each new or changed file to the guardian.
    /// It starts scanning when it is created and stops on the cancellation token or on Stop.
    /// </summary>
    public class PeriodicalFileWatcher : IFileWatcher
    {
        private const int ScanInterval = 5000;

        private readonly WatcherDirectory _directory;
        private readonly IWatcherComponentContent _watcherComponentContent;
        private readonly IStorageGuardian _guardian;
        /// <summary>
        /// Path to its last write time (UTC) and length as seen on the last pass. Entries of
        /// deleted files stay, so a file recreated with the same time and size is not reported
        /// again.
        /// </summary>
        private readonly Dictionary<string, (DateTime LastWrite, long Length)> _known = new();
        private readonly ManualResetEvent _stopped = new(false);
        private readonly Thread _thread;
        private bool _scanned;

        public PeriodicalFileWatcher(WatcherDirectory directory, IWatcherComponentContent watcherComponentContent, IStorageGuardian guardian)
        {
            _directory = directory;
            _watcherComponentContent = watcherComponentContent;
            _guardian = guardian;
            // Background, so it does not keep the process alive.
            _thread = new Thread(Scan) { IsBackground = true, Name = directory.Name };
            // The first pass starts at once, possibly before the caller holds the object, so the
            // guardian must already accept inserts.
            _thread.Start();
        }

        public void ReadDirectoryContent()
        {
            var searchOption = _directory.IncludeSubdirectories ? SearchOption.AllDirectories : SearchOption.TopDirectoryOnly;
            foreach (var path in Directory.GetFiles(_directory.Path, _directory.Filter, searchOption))
            {
                var info = new FileInfo(path);
                var state = (info.LastWriteTimeUtc, info.Length);
                // Tuple equality compares both parts: (10:00, 120 bytes) followed by (10:00, 130
                // bytes) differs, so the file is inserted again.
                if (_known.TryGetValue(path, out var known) && known == state)
                    continue;

                // Recorded before Insert, so a file whose Insert throws is not tried again until
                // it changes; the exception ends the pass and Scan logs it.
                _known[path] = state;
                // Files there at the first pass were there before the watcher started.
                _guardian.Insert(new WatcherFile { Path = path, WatcherName = _directory.Name }, !_scanned);
            }

            // Set only after a whole pass: if the first pass throws, the next one still inserts
            // with includeOld true.
            _scanned = true;
        }

        public void Stop()
        {
            // Only signals; the thread finishes its current pass and leaves at its next wait, so
            // IsRunning can stay true briefly.
            _stopped.Set();
        }

        public bool IsRunning()
        {
            return _thread.IsAlive;
        }

        private void Scan()
        {
            // The first pass runs before any wait. WaitAny returns WaitTimeout after 5 s with
            // neither event set, which starts the next pass, and any other result ends the loop.
            do
            {
                try
                {
                    ReadDirectoryContent();
                }
                catch (Exception ex)
                {
                    Error(ex, "Periodical watcher {WatcherName} cannot read {DirectoryPath}", _directory.Name, _directory.Path);
                }
            } while (WaitHandle.WaitAny(new WaitHandle[] { _stopped, _watcherComponentContent.CancellationToken.ResetEventToken }, ScanInterval) == WaitHandle.WaitTimeout);
        }
    }
}
