/*
 * Checks WatcherFileInfoConatiner.Added, which records when a path first appears and returns the
 * batch of watcher files to handle for it.
 */
using System.Linq;
using BraviRa.Objects.Models.Entities;
using Xunit;

namespace BraviRa.Tests.Objects;

public class WatcherFileInfoConatinerTests
{
    [Fact]
    public void FirstAppearanceGivesItsTimeAndTheFileAlone()
    {
        var container = new WatcherFileInfoConatiner();
        var file = new WatcherFile { Path = "/in/a.txt", WatcherName = "local" };

        // The first Added for a path sets first to the time it records, which AppeardAt then
        // reports. The batch holds only the file passed in.
        var batch = container.Added(file, out var first, true);

        Assert.True(first.HasValue);
        Assert.Equal(first.Value, container.AppeardAt("/in/a.txt"));
        Assert.Same(file, batch.Single());
    }

    [Fact]
    public void LaterBatchesAddOtherWatchersFilesOnlyWithIncludeOld()
    {
        var container = new WatcherFileInfoConatiner();
        container.Added(new WatcherFile { Path = "/in/a.txt", WatcherName = "first" }, out _, false);
        var again = new WatcherFile { Path = "/in/a.txt", WatcherName = "second" };

        // On a later call first is null. Without includeOld the batch is just the new file. With
        // it, the new file comes first and the earlier watcher's file follows, and "second" is not
        // repeated even though it was added twice.
        var without = container.Added(again, out var first, false);
        var with = container.Added(again, out _, true);

        Assert.Null(first);
        Assert.Same(again, without.Single());
        Assert.Equal(new[] { "second", "first" }, with.Select(f => f.WatcherName));
        Assert.All(with, f => Assert.Equal("/in/a.txt", f.Path));
    }
}
