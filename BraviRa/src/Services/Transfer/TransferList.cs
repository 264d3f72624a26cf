/*
 * Thread-safe list of watcher files where reading and removing are two steps: GetFiles marks a
 * snapshot as retrieved and returns it, and Clear later removes only the retrieved items.
 */
using BraviRa.Objects.Models.Entities;
using System.Collections.Generic;
using System.Linq;

namespace BraviRa.Services.Transfer
{
    public class TransferList : ITransferList
    {
        private readonly object _lockObj;
        private readonly ConcurrentList<WatcherFile> _fileList;

        public TransferList() => (_lockObj, _fileList) = (new object(), new ConcurrentList<WatcherFile>());

        public void Insert(WatcherFile watcherFile)
        {
            lock (_lockObj)
                _fileList.Add(watcherFile);
        }

        public List<WatcherFile> GetFiles()
        {
            ICollection<WatcherFile> clone = null;
            lock (_lockObj)
                clone = _fileList.ToList();

            foreach (var item in clone)
                item.IsRetrieved = true;

            // Files inserted after the snapshot stay unmarked, so this call does not return them
            // and Clear does not remove them; a later GetFiles picks them up.
            lock (_lockObj)
                return _fileList.Where(f => f.IsRetrieved).ToList();
        }

        public void Clear()
        {
            lock (_lockObj)
                _fileList.RemoveAll(x => x.IsRetrieved);
        }
    }
}
