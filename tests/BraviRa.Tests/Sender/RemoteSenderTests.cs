/*
 * Drives TcpSender and UdpSender at the loopback receivers. The tests check the Alive message sent
 * at Init, plain and split relaying, retry after a refused connection and the final failed state.
 * Each test uses its own sender name and port and calls Stop at the end. The outcome is read from
 * the StorageFile that Publish returns.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using BraviRa.Objects.Enums;
using BraviRa.Objects.Models.Configurations;
using BraviRa.Objects.Models.Configurations.Senders;
using BraviRa.Objects.Models.Entities;
using BraviRa.Objects.Models.EventAggregator;
using BraviRa.Sender.Senders;
using EventAggregatorModel;
using Xunit;
using static BraviRa.Tests.Sender.SenderFeed;

namespace BraviRa.Tests.Sender;

[Collection("Senders")]
public class RemoteSenderTests
{
    /// <summary>
    /// Builds an Outputs holding a single remote sender, which Init then finds under the same name.
    /// </summary>
    private static Outputs Outputs(RemoteSenderModel model) => new() { RemoteSenders = new List<RemoteSenderModel> { model } };

    private static TcpSender Tcp(RemoteSenderModel model)
    {
        var sender = new TcpSender(ManualResetToken, CancellationToken, AliveCreator);
        sender.Init(Outputs(model), model.Name);
        return sender;
    }

    [Fact]
    public void TcpRelaysTheContentByIpAndSendsAnAliveMessageAtInit()
    {
        using var receiver = new TcpReceiver();
        var sender = Tcp(new RemoteSenderModel { Name = "tcp-ip", SenderType = SenderType.Tcp, Ip = "127.0.0.1", Port = receiver.Port, Enabled = true });

        // Init is expected to send an XML Alive message before any file, so that message is taken
        // first. The Polish text checks that non-ASCII characters reach the receiver unchanged.
        Assert.StartsWith("<Alive", receiver.Next());
        var file = Publish("tcp-ip", "zażółć 1;2;3");

        Assert.Equal("zażółć 1;2;3", receiver.Next());
        Helpers.WaitUntil(() => file.CheckConditionDestination("tcp-ip", s => s == SendingStatus.Success));
        sender.Stop();
    }

    [Fact]
    public void TcpByHostPacksPartsThatJoinBackToTheContent()
    {
        using var receiver = new TcpReceiver();
        var sender = Tcp(new RemoteSenderModel
        {
            Name = "tcp-host", SenderType = SenderType.Tcp, Host = "localhost", Port = receiver.Port, Enabled = true,
            PackData = true, PartOutData = true, PacketSize = 1, DelayTime = 10
        });
        // Drops the Alive message so that the next three messages are file parts.
        receiver.Next();
        // The content is "0;1;...;299;", which is 1090 characters: 10 one-digit numbers, 90
        // two-digit and 200 three-digit ones, each followed by a semicolon.
        var content = string.Concat(Enumerable.Range(0, 300).Select(i => $"{i};"));

        Publish("tcp-host", content);

        // Packing and splitting are expected to give three XML parts. Each part names the total
        // Count 3, the source Path and one shared Id, and their text joined in Order gives back
        // the content.
        var parts = Enumerable.Range(0, 3).Select(_ => XElement.Parse(receiver.Next())).ToList();
        Assert.All(parts, p => Assert.Equal("3", (string)p.Attribute("Count")));
        Assert.All(parts, p => Assert.Equal("/in/a.txt", (string)p.Attribute("Path")));
        Assert.Single(parts.Select(p => (string)p.Attribute("Id")).Distinct());
        Assert.Equal(content, string.Concat(parts.OrderBy(p => (int)p.Attribute("Order")).Select(p => p.Value)));
        sender.Stop();
    }

    [Fact]
    public void UdpRelaysTheContentAsDatagrams()
    {
        using var receiver = new UdpReceiver();
        var sender = new UdpSender(ManualResetToken, CancellationToken, AliveCreator);
        sender.Init(Outputs(new RemoteSenderModel { Name = "udp", SenderType = SenderType.Udp, Ip = "127.0.0.1", Port = receiver.Port, Enabled = true }), "udp");

        Assert.StartsWith("<Alive", receiver.Next());
        Publish("udp", "over udp");

        Assert.Equal("over udp", receiver.Next());
        sender.Stop();
    }

    [Fact]
    public void RefusedFirstAttemptIsRetriedAfterTheCooldown()
    {
        var port = Helpers.FreePort();
        var sender = Tcp(new RemoteSenderModel { Name = "tcp-retry", SenderType = SenderType.Tcp, Ip = "127.0.0.1", Port = port, Enabled = true });

        // Nothing listens on the port at first, so the first attempt is refused and the
        // destination goes Waiting. The receiver then starts on that same port, and the retry
        // after the one-second cooldown delivers. The match skips any Alive message.
        var file = Publish("tcp-retry", "second time", cooldown: 1);
        Helpers.WaitUntil(() => file.CheckConditionDestination("tcp-retry", s => s == SendingStatus.Waiting));
        using var receiver = new TcpReceiver(port);

        Assert.Equal("second time", receiver.Next(m => !m.StartsWith("<Alive")));
        Helpers.WaitUntil(() => file.CheckConditionDestination("tcp-retry", s => s == SendingStatus.Success));
        sender.Stop();
    }

    [Fact]
    public void DestinationThatNeverListensEndsFailedWithAResponse()
    {
        StorageFile file = null;
        var responded = false;
        // The handler runs for every SenderResponse. file is null until Publish returns, hence the
        // ?. operator, and |= keeps the flag set once a response follows the recorded failure.
        var subscription = EventAggregator.Instance.Subscribe<SenderResponse>(_ => responded |= file?.FailedDestinations.ContainsKey("tcp-down") == true);
        var sender = Tcp(new RemoteSenderModel { Name = "tcp-down", SenderType = SenderType.Tcp, Ip = "127.0.0.1", Port = Helpers.FreePort(), Enabled = true });

        file = Publish("tcp-down", "never", cooldown: 1, attempts: 2);

        Helpers.WaitUntil(() => responded);
        // After two attempts against a port that never listens, the destination ends Failed with
        // one counted failure.
        Assert.Equal(SendingStatus.Failed, file.Destinations["tcp-down"]);
        Assert.Equal(1, file.FailedDestinations["tcp-down"]);
        // Unsubscribing keeps this handler from running on responses raised by later tests.
        EventAggregator.Instance.UnSubscribe(subscription);
        sender.Stop();
    }
}
