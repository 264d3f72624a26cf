/*
 * Decides when files reported by a watcher are handed to the shared transfer list. When the
 * container reports a path's first appearance, its files are held per path and a timer releases
 * them ten seconds after that appearance; files arriving later go to the transfer list at once.
 * Each release signals the manual-reset token. One lock guards both dictionaries, and the timer
 * disposes itself once cancellation is requested.
 */
using BraviRa.Components.Interfaces;
using BraviRa.Models.Contents.Interfaces;
using BraviRa.Objects.Models.Entities;
using BraviRa.Objects.Tokens.Interfaces;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace BraviRa.Services.Transfer
{
    public class StorageGuardian : IStorageGuardian
    {
        private readonly WatcherFileInfoConatiner _container;
        private readonly Dictionary<string, ICollection<WatcherFile>> _firstCollection;
        private readonly object _lockObj;
        private readonly IProcessorComponentContent _processorComponentContent;
        private readonly Dictionary<string, DateTime> _toRelease;
        private readonly Timer _cleaner;

        private readonly ITransferList _transferList;

        public StorageGuardian(IProcessorComponentContent processorComponentContent,
            ITransferList transferList)
        {
            _lockObj = new object();
            _processorComponentContent = processorComponentContent;
            _container = new WatcherFileInfoConatiner();
            _firstCollection = new Dictionary<string, ICollection<WatcherFile>>();
            _toRelease = new Dictionary<string, DateTime>();
            _transferList = transferList;

            // The first tick comes after 10000 ms and then every 1000 ms, so a held path is
            // released up to about one second after its deadline.
            _cleaner = new Timer(state => { CheckFirstActions(); }, null, 10000, 1000);
        }

        public void Insert(WatcherFile watcherFile, bool includeOld)
        {
            lock (_lockObj)
            {
                var toInsert = _container.Added(watcherFile, out var first, includeOld);
                if (first.HasValue)
                {
                    // This overwrites any earlier held collection for the same path; only a
                    // one-item collection gets a release deadline.
                    _firstCollection[watcherFile.Path] = toInsert; 
                    if (toInsert != null && toInsert.Any() && toInsert.Count == 1)
                        FirstAction(watcherFile.Path);
                }
                else if (toInsert != null && toInsert.Any())
                {
                    foreach (var file in toInsert) _transferList.Insert(file);

                    _processorComponentContent.ManualResetToken.SetEvent();
                }
            }
        }

        private void FirstAction(string path)
        {
            // A path that appeared at time T is released on the first timer tick after T plus 10
            // seconds.
            var firstDate = _container.AppeardAt(path).AddSeconds(10);
            _toRelease[path] = firstDate;
        }

        private void ReleaseFirstAction(string path)
        {
            if (!string.IsNullOrEmpty(path))
            {
                lock (_lockObj)
                {
                    // A path that has a deadline but no held collection only has its deadline
                    // dropped.
                    if (_firstCollection.TryGetValue(path, out var collection))
                    {
                        foreach (var file in collection) _transferList.Insert(file);
                        _processorComponentContent.ManualResetToken.SetEvent();
                        _firstCollection.Remove(path);
                    }

                    if (_toRelease.ContainsKey(path))
                        _toRelease.Remove(path);
                }
            }
        }

        private void CheckFirstActions()
        {
            List<KeyValuePair<string, DateTime>> pending;
            lock (_lockObj)
            {
                if (_processorComponentContent.CancellationToken.IsCancellationRequested())
                    _cleaner.Dispose();
                // The deadlines are copied because ReleaseFirstAction removes entries from
                // _toRelease, which would break enumeration of the live dictionary.
                pending = _toRelease.ToList();
            }

            foreach (var pair in pending)
            {
                if (pair.Value < DateTime.Now)
                    ReleaseFirstAction(pair.Key);
                if (_processorComponentContent.CancellationToken.IsCancellationRequested())
                    _cleaner.Dispose();
            }
        }
    }
}
