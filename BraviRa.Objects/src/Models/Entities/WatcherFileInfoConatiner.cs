using System;
using System.Collections.Generic;
using System.Linq;

namespace BraviRa.Objects.Models.Entities;

/// <summary>
/// Records which watchers reported which path, and when each path first appeared.
/// </summary>
public class WatcherFileInfoConatiner
{
    #region Public Methods

    /// <summary>
    /// Records the file and returns the batch to queue for its path. On the path's first
    /// appearance first is when it appeared and the batch is this file alone; later first is null
    /// and, with includeOld, the batch also holds the files other watchers reported for the path.
    /// </summary>
    public ICollection<WatcherFile> Added(WatcherFile watcherFile, out DateTime? first, bool includeOld)
    {
        lock (_syncObject)
        {
            first = null;
            if (!_infos.TryGetValue(watcherFile.Path, out var infos))
            {
                _infos[watcherFile.Path] = infos = new List<WatcherFileInfo>();
                _appeared[watcherFile.Path] = DateTime.Now;
                first = _appeared[watcherFile.Path];
            }

            var info = infos.FirstOrDefault(i => i.WatcherName == watcherFile.WatcherName);
            if (info == null)
            {
                info = new WatcherFileInfo { Path = watcherFile.Path, WatcherName = watcherFile.WatcherName };
                infos.Add(info);
            }

            info.Counter++;

            var batch = new List<WatcherFile> { watcherFile };
            if (!first.HasValue && includeOld)
                batch.AddRange(infos.Where(i => i != info).Select(i => i.CreateWatcherFile()));

            return batch;
        }
    }

    public DateTime AppeardAt(string path)
    {
        lock (_syncObject)
        {
            return _appeared[path];
        }
    }

    #endregion

    #region Private Members

    private readonly object _syncObject = new();
    private readonly Dictionary<string, List<WatcherFileInfo>> _infos = new();
    private readonly Dictionary<string, DateTime> _appeared = new();

    #endregion
}
