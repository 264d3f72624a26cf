/*
 * Runs the built service end to end to check relaying, watcher types, startup without a
 * configuration, and configuration validation. Configuration and Remote build the configuration
 * that the other service tests reuse. Each test saves the configuration into the host's folder,
 * then starts the host. It waits either for normal startup or for a given failure text. It then
 * checks what the receivers got and what the log says.
 */
using System.Collections.Generic;
using System.IO;
using BraviRa.Objects.Enums;
using BraviRa.Objects.Models.Configurations;
using BraviRa.Objects.Models.Configurations.Directories;
using BraviRa.Objects.Models.Configurations.Senders;
using Xunit;

namespace BraviRa.Tests.Service;

public class ServiceTests
{
    /// <summary>
    /// Each sender is added to the remote senders and also assigned to the watcher, so with no
    /// senders the watcher has an empty assignment list.
    /// </summary>
    public static AppConfiguration Configuration(string watcher, string path, WatcherType type, params RemoteSenderModel[] senders)
    {
        var configuration = new AppConfiguration
        {
            Directories = new List<WatcherDirectory> { new() { Name = watcher, Path = path, WatcherType = type, Enabled = true } },
            Assignments = new Dictionary<string, List<string>> { [watcher] = new() }
        };
        foreach (var sender in senders)
        {
            configuration.Outputs.RemoteSenders.Add(sender);
            configuration.Assignments[watcher].Add(sender.Name);
        }

        return configuration;
    }

    /// <summary>
    /// Remote senders point at the loopback address, where the test receivers listen.
    /// </summary>
    public static RemoteSenderModel Remote(string name, SenderType type, int port) =>
        new() { Name = name, SenderType = type, Ip = "127.0.0.1", Port = port, Enabled = true };

    [Fact]
    public void RelaysFilesPresentAtStartAndNewOnesToTcpAndUdpThenStopsSavingTheStorage()
    {
        using var tcp = new TcpReceiver();
        using var udp = new UdpReceiver();
        using var host = new ServiceHost();
        var inbox = host.CreateDirectory("in");
        // The file exists before the service starts, which covers files that were there at
        // startup.
        File.WriteAllText(Path.Combine(inbox, "old.txt"), "was there");
        AppConfiguration.Save(Configuration("Inbox", inbox, WatcherType.Local, Remote("tcp", SenderType.Tcp, tcp.Port), Remote("udp", SenderType.Udp, udp.Port)),
            Path.Combine(host.Folder, "IXVEVOFileRelayConfiguration.json"));

        host.Start();
        // The first alive message lists old.txt by name, which shows that the startup file is
        // known.
        Assert.Contains("<File Name=\"old.txt\"", tcp.Next(m => m.StartsWith("<AliveMessage")));
        Assert.Equal("was there", tcp.Next(m => !m.StartsWith("<AliveMessage")));
        File.WriteAllText(Path.Combine(inbox, "new.txt"), "came later");

        Assert.Equal("came later", tcp.Next(m => !m.StartsWith("<AliveMessage")));
        Assert.Equal("was there", udp.Next(m => !m.StartsWith("<AliveMessage")));
        Assert.Equal("came later", udp.Next(m => !m.StartsWith("<AliveMessage")));
        // The test waits until the last send is logged before deleting the storage. A storage file
        // found after Stop must then have been written at shutdown.
        host.WaitForLog("Sender \"udp\": File \"new.txt\" has been sent");
        File.Delete(host.StoragePath);
        host.Stop();
        Assert.Contains("Service stopped", host.Log);
        Assert.Equal("Processed", (string)host.Stored("old.txt")["Status"]);
        Assert.Equal("Processed", (string)host.Stored("new.txt")["Status"]);
    }

    [Fact]
    public void PeriodicalAndByEventWatchersPickUpNewFiles()
    {
        using var tcp = new TcpReceiver();
        using var host = new ServiceHost();
        var configuration = Configuration("Periodical", host.CreateDirectory("periodical"), WatcherType.Periodical, Remote("tcp", SenderType.Tcp, tcp.Port));
        // A second watcher of the ByEvent type, on its own directory, is assigned to the same TCP
        // sender.
        configuration.Directories.Add(new WatcherDirectory { Name = "Both", Path = host.CreateDirectory("both"), WatcherType = WatcherType.ByEvent, Enabled = true });
        configuration.Assignments["Both"] = new List<string> { "tcp" };
        AppConfiguration.Save(configuration, Path.Combine(host.Folder, "IXVEVOFileRelayConfiguration.json"));
        host.Start();

        File.WriteAllText(Path.Combine(host.Root, "periodical", "p.txt"), "scanned");
        File.WriteAllText(Path.Combine(host.Root, "both", "b.txt"), "by event");

        var received = new[] { tcp.Next(m => !m.StartsWith("<AliveMessage")), tcp.Next(m => !m.StartsWith("<AliveMessage")) };
        Assert.Contains("scanned", received);
        Assert.Contains("by event", received);
        host.Stop();
    }

    [Fact]
    public void WithoutConfigurationNothingStarts()
    {
        using var host = new ServiceHost();

        // No configuration was saved, so Start waits for the load failure instead of "Service
        // started".
        host.Start("Configuration file did not load properly");

        Assert.DoesNotContain("Service started", host.Log);
        host.Stop();
    }

    [Fact]
    public void ValidationReportsSendersThatCannotBeReached()
    {
        using var sqlServer = new Sender.SqlServer();
        using var host = new ServiceHost();
        // The port is free with no listener, so this TCP sender cannot be reached.
        var downPort = Helpers.FreePort();
        var configuration = Configuration("Inbox", host.CreateDirectory("in"), WatcherType.Local, Remote("tcp", SenderType.Tcp, downPort));
        configuration.ValidateConfiguration = true;
        var missing = Path.Combine(host.Root, "missing");
        configuration.Directories.Add(new WatcherDirectory { Name = "Missing", Path = missing, WatcherType = WatcherType.Local, Enabled = true });
        configuration.Assignments["Missing"] = new List<string> { "tcp" };
        // up-server points at the running SqlServer's port. down-server points at a free port
        // where nothing listens.
        foreach (var (server, port) in new[] { ("up-server", sqlServer.Port), ("down-server", Helpers.FreePort()) })
        {
            configuration.Outputs.DatabaseSenders.Add(new DatabaseSenderModel
            {
                Name = server, ServerName = server, Enabled = true, ProcedureName = "dbo.StoreFile",
                ConnectionString = $"Server=127.0.0.1,{port};Database=relay;User Id=relay;Password=relay;Connect Timeout=2"
            });
            configuration.Assignments["Inbox"].Add(server);
        }
        // A connection string that cannot be parsed is expected to be reported as unreachable by
        // its server name.
        configuration.Outputs.DatabaseSenders.Add(new DatabaseSenderModel
        {
            Name = "malformed", ServerName = "malformed-server", Enabled = true, ProcedureName = "dbo.StoreFile", ConnectionString = "no connection string"
        });
        configuration.Assignments["Inbox"].Add("malformed");
        // This watcher uses only the reachable database sender.
        configuration.Directories.Add(new WatcherDirectory { Name = "ToDatabase", Path = host.CreateDirectory("db"), WatcherType = WatcherType.Local, Enabled = true });
        configuration.Assignments["ToDatabase"] = new List<string> { "up-server" };
        AppConfiguration.Save(configuration, Path.Combine(host.Folder, "IXVEVOFileRelayConfiguration.json"));

        host.Start("Configuration validation not passed");

        Assert.Contains($"\"127.0.0.1\":{downPort} is not available", host.Log);
        Assert.Contains("Server: \"down-server\" is not available", host.Log);
        Assert.DoesNotContain("up-server\" is not available", host.Log);
        Assert.Contains("Server: \"malformed-server\" is not available", host.Log);
        // The missing directory is reported, and no watcher is created for it.
        Assert.Contains($"Path \"{missing}\" does not exists", host.Log);
        Assert.DoesNotContain($"watcher for \"{missing}\" created", host.Log);
        // No watcher is reported as lacking valid assignments. Each watcher's list here names at
        // least one sender defined in the configuration.
        Assert.DoesNotContain("does not have any valid assigments", host.Log);
        host.Stop();
    }

    [Fact]
    public void ValidationWithoutRemoteSendersChecksTheAssignments()
    {
        using var host = new ServiceHost();
        var configuration = Configuration("Inbox", host.CreateDirectory("in"), WatcherType.Local);
        // With no remote senders, validation still has to check the assignments. "gone" is not
        // defined as any sender.
        configuration.Outputs.RemoteSenders = null;
        configuration.Assignments["Inbox"].Add("gone");
        configuration.ValidateConfiguration = true;
        AppConfiguration.Save(configuration, Path.Combine(host.Folder, "IXVEVOFileRelayConfiguration.json"));

        host.Start("Configuration validation not passed");

        Assert.Contains("Sender: \"gone\" does not exists", host.Log);
        host.Stop();
    }
}
