/*
 * Loopback listeners queue each received message in a BlockingCollection, and helpers wait for a
 * message, wait for a condition or pick a port. Each receiver starts reading on a background task
 * in its constructor. Disposing it makes the pending accept or receive throw, which ends the loop
 * quietly. Next consumes any messages it skips.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace BraviRa.Tests;

/// <summary>
/// Receivers on 127.0.0.1 that collect what arrives, one message a connection or a datagram.
/// </summary>
public sealed class TcpReceiver : IDisposable
{
    private readonly TcpListener _listener;

    /// <summary>
    /// Port 0 lets the operating system pick the port, which Port reads back. A fixed port lets a
    /// test start listening where a sender is already retrying.
    /// </summary>
    public TcpReceiver(int port = 0)
    {
        _listener = new TcpListener(IPAddress.Loopback, port);
        _listener.Start();
        Task.Run(Accept);
    }

    public int Port => ((IPEndPoint)_listener.LocalEndpoint).Port;

    public BlockingCollection<string> Messages { get; } = new();

    public string Next(Func<string, bool> match = null, int seconds = 20) => Helpers.Next(Messages, match, seconds);

    public void Dispose() => _listener.Stop();

    private async Task Accept()
    {
        try
        {
            while (true)
            {
                // Each client is read to the end of its stream, so one connection gives one
                // message, complete only after the sender closes.
                using var client = await _listener.AcceptTcpClientAsync();
                using var reader = new StreamReader(client.GetStream(), Encoding.UTF8);
                Messages.Add(await reader.ReadToEndAsync());
            }
        }
        catch (Exception) when (!_listener.Server.IsBound)
        {
        }
        catch (ObjectDisposedException)
        {
        }
    }
}

public sealed class UdpReceiver : IDisposable
{
    private readonly UdpClient _client = new(new IPEndPoint(IPAddress.Loopback, 0));

    public UdpReceiver() => Task.Run(Receive);

    public int Port => ((IPEndPoint)_client.Client.LocalEndPoint).Port;

    public BlockingCollection<string> Messages { get; } = new();

    public string Next(Func<string, bool> match = null) => Helpers.Next(Messages, match, 20);

    public void Dispose() => _client.Close();

    private async Task Receive()
    {
        try
        {
            // Each datagram becomes one message, decoded as UTF-8.
            while (true)
                Messages.Add(Encoding.UTF8.GetString((await _client.ReceiveAsync()).Buffer));
        }
        catch (ObjectDisposedException)
        {
        }
        catch (SocketException)
        {
        }
    }
}

public static class Helpers
{
    public static string Next(BlockingCollection<string> messages, Func<string, bool> match, int seconds)
    {
        var end = DateTime.UtcNow.AddSeconds(seconds);
        // The remaining time is clamped at zero so TryTake always gets a valid timeout. Messages
        // that fail match are dropped, not put back. For example, if two Alive messages arrive
        // before the content, both are taken and discarded.
        while (messages.TryTake(out var message, end - DateTime.UtcNow > TimeSpan.Zero ? end - DateTime.UtcNow : TimeSpan.Zero))
        {
            if (match == null || match(message))
                return message;
        }

        throw new TimeoutException("nothing matching arrived");
    }

    public static void WaitUntil(Func<bool> condition, int seconds = 20)
    {
        var end = DateTime.UtcNow.AddSeconds(seconds);
        // Polls every 100 ms. A condition that throws counts as false until the deadline passes.
        while (!Holds(condition))
        {
            if (DateTime.UtcNow > end)
                throw new TimeoutException("the condition did not come true");
            Thread.Sleep(100);
        }
    }

    /// <summary>
    /// A condition that can't be read yet (a file being written) does not hold yet.
    /// </summary>
    private static bool Holds(Func<bool> condition)
    {
        try
        {
            return condition();
        }
        catch (Exception)
        {
            return false;
        }
    }

    public static int FreePort()
    {
        // Binding port 0 and then stopping yields a port that nothing listens on just afterward.
        // Tests use such a port both for servers to start on and for addresses that refuse
        // connections.
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        var port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        return port;
    }
}
