/*
 * Tests the serial sender over a real pseudo-terminal pair made by socat. OverALine sets up the
 * pair, starts a background reader on the peer end, initializes a SerialSender on the other end
 * and runs the test body. It then stops the sender and kills socat. The reader thread and the test
 * body share one StringBuilder under a lock. Each check polls it until the expected text appears.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Xml.Linq;
using BraviRa.Objects.Enums;
using BraviRa.Objects.Models.Configurations;
using BraviRa.Objects.Models.Configurations.Senders;
using BraviRa.Sender.Senders;
using BraviRa.Sender.Utilities.Abstractions;
using Xunit;
using static BraviRa.Tests.Sender.SenderFeed;

namespace BraviRa.Tests.Sender;

/// <summary>
/// The serial line is a socat pty pair; the README's test command preloads the modem-line
/// stand-in so that Mono's SerialPort opens the pty.
/// </summary>
[Collection("Senders")]
public class SerialSenderTests
{
    [Fact]
    public void ContentAndAliveMessageArriveAtThePeer()
    {
        OverALine(AliveCreator, received =>
        {
            // The alive message arrives before any file is published, which shows that the port
            // was opened by Init alone.
            Helpers.WaitUntil(() => Text(received).Contains("<Alive"));
            var file = Publish("serial", "over the line");

            Helpers.WaitUntil(() => Text(received).Contains("over the line"));
            // Arriving bytes are not enough; the test also waits for the file's "serial"
            // destination to be marked Success.
            Helpers.WaitUntil(() => file.CheckConditionDestination("serial", s => s == SendingStatus.Success));
        });
    }

    [Fact]
    public void AnAliveMessageThatFailsLeavesThePortFreeForFiles()
    {
        OverALine(new FailingAliveCreator(), received =>
        {
            // The alive creator here throws on every call. If a failed build kept the port busy,
            // this content would never reach the peer and the wait would time out.
            Publish("serial", "after a failed alive message");

            Helpers.WaitUntil(() => Text(received).Contains("after a failed alive message"));
        });
    }

    private static void OverALine(IAliveCreator aliveCreator, Action<StringBuilder> test)
    {
        // A fresh random temp directory keeps the pty link names of one run apart from those of
        // any other.
        var directory = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName;
        var port = Path.Combine(directory, "ttyBraviRa");
        var peer = Path.Combine(directory, "peer");
        // socat joins two raw ptys without echo. Bytes written to the port link come out of the
        // peer link.
        using var socat = Process.Start("socat", $"pty,raw,echo=0,link={port} pty,raw,echo=0,link={peer}");
        try
        {
            // socat creates the links after it starts, so the reader and the sender must not open
            // them before both exist.
            Helpers.WaitUntil(() => File.Exists(port) && File.Exists(peer));
            var received = new StringBuilder();
            // The reader blocks on the pty, so it runs on a background thread that cannot keep the
            // test process alive.
            new System.Threading.Thread(() => Read(peer, received)) { IsBackground = true }.Start();
            var sender = new SerialSender(ManualResetToken, CancellationToken, aliveCreator);

            // The sender is given the name "serial", which matches the one enabled serial sender
            // model that points at the port link.
            sender.Init(new Outputs { SerialSenders = { new SerialSenderModel { Name = "serial", PortName = port, Enabled = true } } }, "serial");
            test(received);
            sender.Stop();
        }
        finally
        {
            // socat is killed even if the test body throws. This ends the pty, so the reader's
            // blocked read fails and its thread returns.
            socat.Kill();
        }
    }

    private static string Text(StringBuilder received)
    {
        // The reader thread appends under this same lock, so a snapshot never sees a half-done
        // append.
        lock (received)
            return received.ToString();
    }

    /// <summary>
    /// Reads until the line goes: a pty whose socat has ended fails the read (EIO).
    /// </summary>
    private static void Read(string peer, StringBuilder received)
    {
        try
        {
            using var stream = new FileStream(peer, FileMode.Open, FileAccess.Read);
            var buffer = new byte[4096];
            int count;
            // A read that returns 0 also ends the loop. Each chunk is decoded alone, so a UTF-8
            // character split across two reads would decode wrongly; the ASCII text in these tests
            // has no such characters.
            while ((count = stream.Read(buffer, 0, buffer.Length)) > 0)
                lock (received)
                    received.Append(Encoding.UTF8.GetString(buffer, 0, count));
        }
        catch (IOException)
        {
        }
    }

    /// <summary>
    /// An alive message that can't be built, as when a watched directory's file goes while it is listed.
    /// </summary>
    private class FailingAliveCreator : IAliveCreator
    {
        /// <summary>
        /// The creator fails on every call, not just the first.
        /// </summary>
        public XElement GetAliveMessage() => throw new FileNotFoundException("a listed file is gone");
    }
}
