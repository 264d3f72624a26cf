/*
 * Drives DbSender against a local process that accepts database connections and prints each
 * procedure call as a JSON line. Both sender test classes share the Senders collection, so xUnit
 * runs them one at a time. The outcome is read from the StorageFile that Publish returns.
 */
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using BraviRa.Objects.Enums;
using BraviRa.Objects.Models.Configurations;
using BraviRa.Objects.Models.Configurations.Senders;
using BraviRa.Sender.Senders;
using Newtonsoft.Json.Linq;
using Xunit;
using static BraviRa.Tests.Sender.SenderFeed;

namespace BraviRa.Tests.Sender;

[Collection("Senders")]
public class DbSenderTests
{
    private static DbSender Db(string name, int port)
    {
        // Init picks the database model out of Outputs by name. The connection string points at
        // the given loopback port with a two-second connect timeout, so a dead port fails quickly.
        var sender = new DbSender(ManualResetToken, CancellationToken);
        var model = new DatabaseSenderModel
        {
            Name = name, Enabled = true, ProcedureName = "dbo.StoreFile",
            ConnectionString = $"Server=127.0.0.1,{port};Database=relay;User Id=relay;Password=relay;Connect Timeout=2"
        };
        sender.Init(new Outputs { DatabaseSenders = { model } }, name);
        return sender;
    }

    [Fact]
    public void FileReachesTheStoredProcedureAsDataAndName()
    {
        using var server = new SqlServer();
        var sender = Db("db", server.Port);
        // 5000 characters plus a non-ASCII one check that long text and its encoding survive. The
        // procedure is expected to receive the content as @data and the name a.txt as @ipAddress.
        var content = new string('x', 5000) + " ż";

        var file = Publish("db", content);

        var call = JObject.Parse(Helpers.Next(server.Calls, null, 20));
        Assert.Equal("dbo.StoreFile", (string)call["Procedure"]);
        Assert.Equal(content, (string)call["Parameters"]["@data"]);
        Assert.Equal("a.txt", (string)call["Parameters"]["@ipAddress"]);
        Helpers.WaitUntil(() => file.CheckConditionDestination("db", s => s == SendingStatus.Success));
        sender.Stop();
    }

    [Fact]
    public void ServerDownIsRetriedAndEndsFailed()
    {
        var sender = Db("db-down", Helpers.FreePort());

        // With a one-second cooldown and two attempts, the first refused attempt leaves the
        // destination Waiting with no failure counted. The count of 1 appears only once the
        // attempts run out, so the wait allows 30 seconds.
        var file = Publish("db-down", "never", cooldown: 1, attempts: 2);

        Helpers.WaitUntil(() => file.CheckConditionDestination("db-down", s => s == SendingStatus.Waiting));
        Assert.False(file.FailedDestinations.ContainsKey("db-down"));
        Helpers.WaitUntil(() => file.FailedDestinations.ContainsKey("db-down"), 30);
        Assert.Equal(1, file.FailedDestinations["db-down"]);
        sender.Stop();
    }
}

/// <summary>
/// The SQL Server stand-in, started as the README says; each line it prints after the first is one
/// call.
/// </summary>
public sealed class SqlServer : IDisposable
{
    private readonly Process _process;

    public SqlServer()
    {
        Port = Helpers.FreePort();
        // Runs the helper executable under mono with the chosen port as its argument, and every
        // line it writes to stdout goes into Calls.
        _process = Process.Start(new ProcessStartInfo("mono", $"{Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "SqlServerStandIn.exe")} {Port}")
        {
            UseShellExecute = false, RedirectStandardOutput = true
        });
        _process.OutputDataReceived += (_, e) => { if (e.Data != null) Calls.Add(e.Data); };
        _process.BeginOutputReadLine();
        // Blocks until the line starting with "listening" arrives. That line and any earlier ones
        // are consumed, so Calls then holds only calls.
        Helpers.Next(Calls, l => l.StartsWith("listening"), 20);
    }

    public int Port { get; }

    public BlockingCollection<string> Calls { get; } = new();

    public void Dispose() => _process.Kill();
}
