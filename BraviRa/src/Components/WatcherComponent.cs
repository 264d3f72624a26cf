/*
 * Creates and stops the directory watchers described in configuration. Each enabled directory gets
 * a local watcher, a periodical watcher or both, and all of them share one storage guardian. Local
 * watchers load existing directory content on background tasks. StopWatchers waits for those tasks
 * after stopping every watcher.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using BraviRa.Components.Interfaces;
using BraviRa.Models.Contents.Interfaces;
using BraviRa.Objects.Enums;
using static BraviRa.Objects.Models.Logger.Logger;
using BraviRa.Services.Transfer;
using BraviRa.Watchers;
using BraviRa.Watchers.Interfaces;

namespace BraviRa.Components;

internal class WatcherComponent : IWatcherComponent
{
    private readonly IWatcherComponentContent _watcherComponentContent;
    private readonly IStorageGuardian _guardian;
    /// <summary>
    /// Holds only the local watchers' initialization tasks; no task is started here for a
    /// periodical watcher.
    /// </summary>
    private readonly List<Task> _tasks;
    public List<IFileWatcher> FileWatchers { get; }

    public WatcherComponent(IWatcherComponentContent watcherComponentContent, IStorageGuardian guardian)
    {
        FileWatchers = new List<IFileWatcher>();
        _watcherComponentContent = watcherComponentContent;
        _guardian = guardian;
        _tasks = new List<Task>();
    }

    public void StartWatchers()
    {
        StartLocalWatchers();
        StartPeriodicalWatchers();
    }

    private void StartLocalWatchers()
    {
        // ByEvent entries match both this filter and the periodical one, so such a directory ends
        // up with two watchers in FileWatchers.
        var localWatchers = _watcherComponentContent.AppConfiguration.Directories.Where(w => w.Enabled && (w.WatcherType == WatcherType.Local || w.WatcherType == WatcherType.ByEvent));

        foreach (var localWatcher in localWatchers)
        {
            try
            {
                var fileWatcher = new LocalFileWatcher(localWatcher, _guardian);
                // InitializeDirectoryContent runs in the background, so StartLocalWatchers returns
                // without waiting for existing files to be loaded.
                _tasks.Add(Task.Factory.StartNew(fileWatcher.InitializeDirectoryContent));
                FileWatchers.Add(fileWatcher);
                Info("Local directory watcher for {LocalWatcherPath} created", localWatcher.Path);
            }
            catch (Exception ex)
            {
                Error(ex, "Cannot create local watcher: {LocalWatcherName}", localWatcher.Name);
            }
        }
    }

    private void StartPeriodicalWatchers()
    {
        var periodicalWatchers = _watcherComponentContent.AppConfiguration.Directories.Where(w => w.Enabled && (w.WatcherType == WatcherType.Periodical || w.WatcherType == WatcherType.ByEvent));

        foreach (var periodicalWatcher in periodicalWatchers)
        {
            try
            {
                // Unlike the local watcher, this one also receives the component content, and no
                // task is started for it.
                var fileWatcher = new PeriodicalFileWatcher(periodicalWatcher, _watcherComponentContent, _guardian);
                FileWatchers.Add(fileWatcher);
                Info("Periodical directory watcher for {PeriodicalWatcherPath} created", periodicalWatcher.Path);
            }
            catch (Exception ex)
            {
                Error(ex, "Cannot create periodical watcher: {periodicalWatcher.Name}", periodicalWatcher.Name);
            }
        }
    }

    public void StopWatchers()
    {
        try
        {
            foreach (var fileWatcher in FileWatchers)
            {
                fileWatcher.Stop();
            }

            // The wait comes after every Stop call so that in-flight initialization tasks can
            // finish; an exception from any of them arrives as an AggregateException and is logged
            // below.
            Task.WaitAll(_tasks.ToArray());
        }
        catch (Exception ex)
        {
            Error(ex, "Cannot stop watcher");
        }
    }
}
