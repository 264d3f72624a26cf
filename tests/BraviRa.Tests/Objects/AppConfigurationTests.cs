/*
 * Round-trips an AppConfiguration through Save and Load on a temporary file, checking both the
 * JSON text and the object read back. A second test checks that a missing path and a file holding
 * non-JSON text both yield the default configuration.
 */
using System.Collections.Generic;
using System.IO;
using BraviRa.Objects.Enums;
using BraviRa.Objects.Models.Configurations;
using BraviRa.Objects.Models.Configurations.Directories;
using BraviRa.Objects.Models.Configurations.Senders;
using Xunit;

namespace BraviRa.Tests.Objects;

public class AppConfigurationTests
{
    [Fact]
    public void SavedConfigurationLoadsBackWithEnumsByName()
    {
        var path = Path.GetTempFileName();
        var configuration = new AppConfiguration
        {
            Directories = new List<WatcherDirectory> { new() { Name = "in", Path = "/tmp/in", WatcherType = WatcherType.ByEvent, Enabled = true } },
            Assignments = new Dictionary<string, List<string>> { ["in"] = new() { "tcp", "db" } },
            IncrementalSending = true
        };
        // Outputs already exists on a new AppConfiguration, so senders are added to its lists
        // rather than set in the initializer.
        configuration.Outputs.RemoteSenders.Add(new RemoteSenderModel { Name = "tcp", SenderType = SenderType.Udp, Port = 9000 });
        configuration.Outputs.DatabaseSenders.Add(new DatabaseSenderModel { Name = "db", ProcedureName = "dbo.Store" });

        AppConfiguration.Save(configuration, path);
        var text = File.ReadAllText(path);
        var loaded = AppConfiguration.Load(path);

        // An enum value is expected to be written as the quoted name BOTH, not as a number. The
        // Default flag is expected to be left out of the text and to read back false.
        Assert.Contains("\"BOTH\"", text);
        Assert.DoesNotContain("Default", text);
        Assert.False(loaded.Default);
        Assert.Equal(WatcherType.ByEvent, loaded.Directories[0].WatcherType);
        Assert.Equal(new[] { "tcp", "db" }, loaded.Assignments["in"]);
        Assert.Equal(SenderType.Udp, loaded.Outputs.RemoteSenders[0].SenderType);
        // ToList on Outputs is expected to list remote senders before database senders: here the
        // UDP one, then the database one.
        Assert.Equal(new List<SenderType> { SenderType.Udp, SenderType.Database }, loaded.Outputs.ToList().ConvertAll(s => s.SenderType));
        Assert.True(loaded.IncrementalSending);
    }

    [Fact]
    public void MissingOrUnreadableFileGivesTheDefaultConfiguration()
    {
        var broken = Path.GetTempFileName();
        File.WriteAllText(broken, "{ not json");

        // Appending ".missing" gives a path that does not exist, while broken holds unparsable
        // text, so one loop covers both failure paths of Load.
        foreach (var configuration in new[] { AppConfiguration.Load(broken + ".missing"), AppConfiguration.Load(broken) })
        {
            Assert.True(configuration.Default);
            Assert.Empty(configuration.Directories);
            Assert.Empty(configuration.Outputs.ToList());
        }
    }
}
