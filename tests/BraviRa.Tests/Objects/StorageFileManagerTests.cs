/*
 * Exercises StorageFileManager, which keys StorageFile records by path and by hash. The tests
 * cover adding, replacing, removing, re-keying and resetting status. Each test builds its own
 * manager from records made by the local File helper.
 */
using System.Linq;
using BraviRa.Objects.Enums;
using BraviRa.Objects.Models.Entities;
using Xunit;

namespace BraviRa.Tests.Objects;

public class StorageFileManagerTests
{
    private static StorageFile File(string path, string hash, FileStatus status = FileStatus.New) =>
        new() { Path = path, Hash = hash, Status = status };

    [Fact]
    public void TryAddRefusesAKnownPathOrAKnownHash()
    {
        var manager = new StorageFileManager();

        // A record is refused when either its path or its hash is already held. Only the pair with
        // two new keys is taken, which leaves two records.
        Assert.True(manager.TryAdd(File("/a", "h1")));
        Assert.False(manager.TryAdd(File("/a", "h2")));
        Assert.False(manager.TryAdd(File("/b", "h1")));
        Assert.True(manager.TryAdd(File("/b", "h2")));
        Assert.Equal(2, manager.GetAll().Count);
    }

    [Fact]
    public void AddUpdateReplacesTheRecordOfTheSamePath()
    {
        var manager = new StorageFileManager();
        manager.AddUpdate(File("/a", "h1"));

        // AddUpdate matches on path and swaps in the new object even though its hash differs. The
        // status lists follow the new Processing status.
        var changed = File("/a", "h2", FileStatus.Processing);
        manager.AddUpdate(changed);

        Assert.Same(changed, manager.GetAll().Single());
        Assert.Same(changed, manager.GetAllProcessing().Single());
        Assert.Empty(manager.GetAllNew());
    }

    [Fact]
    public void RemoveFreesBothThePathAndTheHash()
    {
        var manager = new StorageFileManager();
        var file = File("/a", "h1");
        manager.TryAdd(file);

        // After Remove, the same path and hash can be added again, so the record was dropped from
        // both indexes.
        manager.Remove(file);

        Assert.Empty(manager.GetAll());
        Assert.True(manager.TryAdd(File("/a", "h1")));
    }

    [Fact]
    public void UpdateMovesTheRecordToItsNewPathAndHash()
    {
        var manager = new StorageFileManager();
        var file = File("/a", "h1");
        manager.TryAdd(file);

        file.Path = "/b";
        file.Hash = "h2";
        // Update receives the old path and hash. Afterward the old keys are free again and the new
        // hash is taken. The third argument here is empty.
        manager.Update("/a", "h1", string.Empty, file);

        Assert.Same(file, manager.GetAll().Single());
        Assert.True(manager.TryAdd(File("/a", "h1")));
        Assert.False(manager.TryAdd(File("/c", "h2")));
    }

    [Fact]
    public void ProcessingFilesGoBackToNew()
    {
        var manager = new StorageFileManager();
        manager.AddUpdate(new[] { File("/a", "h1", FileStatus.Sending), File("/b", "h2", FileStatus.Processed) });

        // Sending is expected to count as processing and go back to New, while Processed is left
        // alone. Only /a ends up new.
        manager.MoveProcessingFilesToNew();

        Assert.Equal("/a", manager.GetAllNew().Single().Path);
    }
}
