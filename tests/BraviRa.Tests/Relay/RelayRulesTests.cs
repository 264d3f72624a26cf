/*
 * Tests the relay's file rules: how FileManager saves and loads storage and deletes sent files,
 * the hour limits of FileExpirationValidator, and the take-and-clear behaviour of TransferList.
 * TempFile writes content to a new temporary path for tests that need a real file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using BraviRa.Objects.Enums;
using BraviRa.Objects.Models.Configurations;
using BraviRa.Objects.Models.Entities;
using BraviRa.Services.Transfer;
using BraviRa.Utilities;
using BraviRa.Validators;
using Xunit;

namespace BraviRa.Tests.Relay;

public class RelayRulesTests
{
    private static string TempFile(string content)
    {
        var path = Path.GetTempFileName();
        File.WriteAllText(path, content);
        return path;
    }

    [Fact]
    public void StorageSavedWithCamelCaseNamesLoadsBackUnderEverySpelling()
    {
        var path = Path.GetTempFileName();
        var file = new StorageFile { Name = "a.txt", Path = "/in/a.txt", Hash = "h", Status = FileStatus.Sent, Timestamp = DateTime.UtcNow };
        file.AddDestination("tcp", SendingStatus.Successful);
        var manager = new FileManager();

        // The record reads back under other names for the same values: Sent is expected to equal
        // Processed, and Successful to equal SUCCESS. A path that does not exist loads as an empty
        // list instead of throwing.
        manager.SaveStorageToFile(new List<StorageFile> { file }, path);
        var loaded = manager.LoadStorageFromFile(path).Single();

        Assert.Equal(FileStatus.Processed, loaded.Status);
        Assert.Equal(SendingStatus.SUCCESS, loaded.Destinations["tcp"]);
        Assert.Empty(manager.LoadStorageFromFile(path + ".missing"));
    }

    [Fact]
    public void DeleteSentFilesDeletesOnlyProcessedFilesThatAskedForIt()
    {
        var sent = TempFile("sent");
        var kept = TempFile("kept");
        var pending = TempFile("pending");

        // Only a record that is both Processed and flagged DeleteIfSent loses its file. A
        // Processed record without the flag, and a flagged one still Sending, both keep their
        // files.
        new FileManager().DeleteSentFiles(new List<StorageFile>
        {
            new() { Path = sent, DeleteIfSent = true, Status = FileStatus.Processed },
            new() { Path = kept, DeleteIfSent = false, Status = FileStatus.Processed },
            new() { Path = pending, DeleteIfSent = true, Status = FileStatus.Sending }
        });

        Assert.False(File.Exists(sent));
        Assert.True(File.Exists(kept));
        Assert.True(File.Exists(pending));
    }

    [Fact]
    public void SentTimeExpiresOnlyForProcessedFilesPastTheHours()
    {
        var validator = new FileExpirationValidator();
        // Both limits are 24 hours. A 25-hour-old Processed record has expired, a New one does not
        // expire by sent time, and a 23-hour-old one has not expired yet. These times use local
        // time.
        var config = new ExpirationFiles { ExpirationForSentDate = 24, ExpirationForUpdateDate = 24 };
        var old = DateTime.Now.AddHours(-25);

        Assert.True(validator.CheckIfExpiredSentTime(new StorageFile { Status = FileStatus.Processed, Timestamp = old }, config));
        Assert.False(validator.CheckIfExpiredSentTime(new StorageFile { Status = FileStatus.New, Timestamp = old }, config));
        Assert.False(validator.CheckIfExpiredSentTime(new StorageFile { Status = FileStatus.Processed, Timestamp = DateTime.Now.AddHours(-23) }, config));

        var stale = TempFile("stale");
        // The update check reads the file's last-write time from disk. Backdating it by 25 hours
        // makes it expire, while a new file does not.
        File.SetLastWriteTime(stale, old);
        Assert.True(validator.CheckIfExpiredUpdateTime(stale, config));
        Assert.False(validator.CheckIfExpiredUpdateTime(TempFile("fresh"), config));
    }

    [Fact]
    public void TransferListClearKeepsFilesInsertedAfterGetFiles()
    {
        var list = new TransferList();
        list.Insert(new WatcherFile { Path = "/in/a.txt", WatcherName = "in" });

        var taken = list.GetFiles();
        list.Insert(new WatcherFile { Path = "/in/b.txt", WatcherName = "in" });
        // Clear removes only what GetFiles handed out, so b.txt, inserted afterward, stays for the
        // next GetFiles.
        list.Clear();

        Assert.Equal("/in/a.txt", taken.Single().Path);
        Assert.Equal("/in/b.txt", list.GetFiles().Single().Path);
    }
}
