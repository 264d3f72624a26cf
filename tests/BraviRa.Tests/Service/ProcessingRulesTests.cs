/*
 * Runs the built service end to end to check how it processes files. The checks cover incremental
 * sending, resending when content changes, restarts with stored records, and deletion rules. Host
 * saves a configuration with one local watcher and one TCP sender, and the caller starts it.
 * Stored writes a file plus its storage record so a test can seed FileStorage.json before start.
 * Each test reads what the TcpReceiver gets with NotAlive to skip alive messages. Many tests write
 * a last marker file: the receiver yields messages in order, so the marker coming next proves
 * nothing was sent in between.
 */
using System;
using System.Collections.Generic;
using System.IO;
using BraviRa.Objects.Enums;
using BraviRa.Objects.Models.Configurations;
using BraviRa.Objects.Models.Configurations.Directories;
using BraviRa.Objects.Models.Entities;
using BraviRa.Utilities;
using Newtonsoft.Json;
using Xunit;
using static BraviRa.Tests.Service.ServiceTests;

namespace BraviRa.Tests.Service;

public class ProcessingRulesTests
{
    /// <summary>
    /// Alive messages start with "&lt;AliveMessage". Everything else is file content.
    /// </summary>
    private static bool NotAlive(string message) => !message.StartsWith("<AliveMessage");

    /// <summary>
    /// A service watching one local directory that relays to one TCP receiver.
    /// </summary>
    private static ServiceHost Host(TcpReceiver tcp, out string inbox, Action<AppConfiguration> configure = null)
    {
        var host = new ServiceHost();
        inbox = host.CreateDirectory("in");
        var configuration = Configuration("Inbox", inbox, WatcherType.Local, Remote("tcp", SenderType.Tcp, tcp.Port));
        // The hook runs after the default configuration is built and before it is saved, so its
        // changes are in the file the service loads.
        configure?.Invoke(configuration);
        AppConfiguration.Save(configuration, Path.Combine(host.Folder, "IXVEVOFileRelayConfiguration.json"));
        // The host is returned unstarted so that tests can seed the storage file first.
        return host;
    }

    /// <summary>
    /// A file on disk and its record, as an earlier run left them in the storage.
    /// </summary>
    private static RawStorageFile Stored(string path, string content, FileStatus status, SendingStatus destination, DateTime timestamp, int deleteAfterDays = -1)
    {
        // The record's hash and length come from the same content that was written to disk.
        // LengthString is the character count, which equals the byte count for the ASCII text used
        // here.
        File.WriteAllText(path, content);
        return new RawStorageFile
        {
            Name = Path.GetFileName(path), Path = path, Hash = new MessageCreator(null, null).CalculateMd5Hash(content), LengthString = content.Length,
            Timestamp = timestamp, Status = status, DeleteAfterDays = deleteAfterDays,
            Destinations = new Dictionary<string, SendingStatus> { ["tcp"] = destination }
        };
    }

    [Fact]
    public void IncrementalSendingSendsOnlyWhatWasAppended()
    {
        using var tcp = new TcpReceiver();
        // With IncrementalSending on, an append is expected to be sent alone, without the bytes
        // sent before.
        using var host = Host(tcp, out var inbox, c => c.IncrementalSending = true).Start();
        var path = Path.Combine(inbox, "log.txt");

        File.WriteAllText(path, "first;");
        Assert.Equal("first;", tcp.Next(NotAlive));
        // The test waits for the send to be logged before appending, so the append counts as a new
        // change, not as part of the first write.
        host.WaitForLog("\"log.txt\" has been sent");
        File.AppendAllText(path, "second;");

        Assert.Equal("second;", tcp.Next(NotAlive));
        host.Stop();
    }

    [Fact]
    public void ChangedFileIsSentAgainButTheSameContentIsNot()
    {
        using var tcp = new TcpReceiver();
        using var host = Host(tcp, out var inbox).Start();
        var path = Path.Combine(inbox, "data.txt");

        File.WriteAllText(path, "one");
        Assert.Equal("one", tcp.Next(NotAlive));
        host.WaitForLog("\"data.txt\" has been sent");
        File.WriteAllText(path, "two");
        Assert.Equal("two", tcp.Next(NotAlive));
        // Rewriting "two" leaves the content unchanged. Because "marker" is the next message, the
        // repeat was not sent.
        File.WriteAllText(path, "two");
        File.WriteAllText(Path.Combine(inbox, "marker.txt"), "marker");

        Assert.Equal("marker", tcp.Next(NotAlive));
        host.Stop();
    }

    [Fact]
    public void FileOfAWatcherWithoutAssignmentsDoesNotHoldUpTheOthers()
    {
        using var tcp = new TcpReceiver();
        string unassigned = null;
        using var host = Host(tcp, out var inbox, c =>
        {
            // The unassigned directory sits next to the inbox, under the host's root.
            unassigned = System.IO.Directory.CreateDirectory(Path.Combine(Path.GetDirectoryName(c.Directories[0].Path), "unassigned")).FullName;
            c.Directories.Add(new WatcherDirectory { Name = "Unassigned", Path = unassigned, WatcherType = WatcherType.Local, Enabled = true });
        }).Start();

        File.WriteAllText(Path.Combine(unassigned, "nowhere.txt"), "for nobody");
        // The service has recorded the unassigned file before a.txt is written. a.txt still
        // arriving shows the unassigned file holds nothing up.
        Helpers.WaitUntil(() => host.Stored("nowhere.txt") != null);
        File.WriteAllText(Path.Combine(inbox, "a.txt"), "for tcp");

        Assert.Equal("for tcp", tcp.Next(NotAlive));
        host.Stop();
    }

    [Fact]
    public void FileChangedWhileItsSendWaitsForARetryIsSentAfterIt()
    {
        // Nothing listens on this port yet, so the first send fails and the service schedules a
        // retry.
        var port = Helpers.FreePort();
        using var host = new ServiceHost();
        var inbox = host.CreateDirectory("in");
        AppConfiguration.Save(Configuration("Inbox", inbox, WatcherType.Local, Remote("tcp", SenderType.Tcp, port)), Path.Combine(host.Folder, "IXVEVOFileRelayConfiguration.json"));
        host.Start();
        var path = Path.Combine(inbox, "data.txt");

        File.WriteAllText(path, "first");
        host.WaitForLog("Retry in");
        File.WriteAllText(path, "second");
        // The receiver opens only after the second write, while the first send is still waiting
        // for its retry.
        using var tcp = new TcpReceiver(port);

        // The 45 second timeout covers the retry wait. The first content must still arrive before
        // the changed content.
        Assert.Equal("first", tcp.Next(NotAlive, 45));
        Assert.Equal("second", tcp.Next(NotAlive));
        host.Stop();
    }

    [Fact]
    public void RestartSendsWhatWasNotSentAndNothingTwice()
    {
        using var tcp = new TcpReceiver();
        using var host = Host(tcp, out var inbox);
        // Records in the states that a run can leave behind: still processing, waiting for a
        // retry, and already sent.
        File.WriteAllText(host.StoragePath, JsonConvert.SerializeObject(new[]
        {
            Stored(Path.Combine(inbox, "unsent.txt"), "left processing", FileStatus.Processing, SendingStatus.Processing, DateTime.UtcNow),
            Stored(Path.Combine(inbox, "retry.txt"), "left waiting for a retry", FileStatus.Processing, SendingStatus.Waiting, DateTime.UtcNow),
            Stored(Path.Combine(inbox, "sent.txt"), "already sent", FileStatus.Processed, SendingStatus.Success, DateTime.UtcNow)
        }));
        host.Start();

        // Unsent files go out on the next processing pass, which a new file starts.
        File.WriteAllText(Path.Combine(inbox, "new.txt"), "new");
        // The three messages can come in any order. With three Contains checks on three items,
        // every item is accounted for.
        var received = new[] { tcp.Next(NotAlive), tcp.Next(NotAlive), tcp.Next(NotAlive) };
        File.WriteAllText(Path.Combine(inbox, "marker.txt"), "marker");

        Assert.Contains("left processing", received);
        Assert.Contains("left waiting for a retry", received);
        Assert.Contains("new", received);
        // "marker" is the next message, which shows that sent.txt was not sent again.
        Assert.Equal("marker", tcp.Next(NotAlive));
        host.Stop();
    }

    [Fact]
    public void SentAndOutdatedFilesAreDeleted()
    {
        using var tcp = new TcpReceiver();
        using var host = Host(tcp, out var inbox, c =>
        {
            c.Directories[0].DeleteSentFiles = true;
            c.Directories[0].DeleteFilesAfterDays = 1;
        });
        var outdated = Path.Combine(inbox, "outdated.txt");
        File.WriteAllText(host.StoragePath, JsonConvert.SerializeObject(new[]
        {
            Stored(outdated, "three days old", FileStatus.Processed, SendingStatus.Success, DateTime.UtcNow.AddDays(-3), deleteAfterDays: 1)
        }));
        host.Start();
        var sent = Path.Combine(inbox, "sent.txt");

        File.WriteAllText(sent, "to be deleted");
        Assert.Equal("to be deleted", tcp.Next(NotAlive));
        host.WaitForLog("\"sent.txt\" has been sent");
        // The sent file is still there right after its send. It is only gone after a later pass,
        // which next.txt starts.
        Assert.True(File.Exists(sent));
        File.WriteAllText(Path.Combine(inbox, "next.txt"), "next");
        Assert.Equal("next", tcp.Next(NotAlive));

        Helpers.WaitUntil(() => !File.Exists(sent));
        Assert.False(File.Exists(outdated));
        host.Stop();
    }

    [Fact]
    public void RemoveOldAtStartDeletesByUpdateDateAndBySentDate()
    {
        using var tcp = new TcpReceiver();
        // Both limits are 24. The files checked are three days old and one hour old, so they fall
        // on either side of the limit.
        using var host = Host(tcp, out var inbox, c => c.Directories[0].RemoveOldAtStart = new ExpirationFiles
        {
            FilterByUpdateDate = true, ExpirationForUpdateDate = 24, FilterBySentDate = true, ExpirationForSentDate = 24
        });
        var stale = Path.Combine(inbox, "stale.txt");
        File.WriteAllText(stale, "not written for three days");
        // SetLastWriteTime takes local time, so the stale date is built from DateTime.Now, not
        // UtcNow.
        File.SetLastWriteTime(stale, DateTime.Now.AddDays(-3));
        File.WriteAllText(host.StoragePath, JsonConvert.SerializeObject(new[]
        {
            Stored(Path.Combine(inbox, "sent-long-ago.txt"), "sent three days ago", FileStatus.Processed, SendingStatus.Success, DateTime.UtcNow.AddDays(-3)),
            Stored(Path.Combine(inbox, "sent-lately.txt"), "sent an hour ago", FileStatus.Processed, SendingStatus.Success, DateTime.UtcNow.AddHours(-1))
        }));

        host.Start();

        // These checks run as soon as Start has seen "Service started", with no further wait, so
        // the removal must have happened by then.
        Assert.False(File.Exists(stale));
        Assert.False(File.Exists(Path.Combine(inbox, "sent-long-ago.txt")));
        Assert.True(File.Exists(Path.Combine(inbox, "sent-lately.txt")));
        host.Stop();
    }
}
