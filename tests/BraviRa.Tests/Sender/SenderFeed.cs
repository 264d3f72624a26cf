/*
 * Supplies the shared inputs that the serial sender tests give a sender. It holds one alive
 * creator, resolved once from an Autofac container built with the sender module. It also holds a
 * reset token and a cancellation token that every test in the process shares. Publish hands a
 * sender a file the same way the program does: it wraps a fresh StorageFile in SenderArgs and
 * publishes them on the singleton event aggregator.
 */
using System;
using Autofac;
using BraviRa.Objects.Enums;
using BraviRa.Objects.Models.Entities;
using BraviRa.Objects.Models.EventAggregator;
using BraviRa.Objects.Tokens;
using BraviRa.Sender.Autofac.Modules;
using BraviRa.Sender.Utilities.Abstractions;
using EventAggregatorModel;

namespace BraviRa.Tests.Sender;

/// <summary>
/// Feeds senders as the program does: tokens and the alive creator from the container, files as
/// SenderArgs published on the event aggregator.
/// </summary>
public static class SenderFeed
{
    /// <summary>
    /// The alive creator is resolved once, when the class is first used, from a container built
    /// only for this. The tests never dispose that container.
    /// </summary>
    public static readonly IAliveCreator AliveCreator = CreateAliveCreator();

    public static ManualResetToken ManualResetToken { get; } = new();

    /// <summary>
    /// A token made with new() is the same as CancellationToken.None and can never be cancelled, so
    /// senders given it only stop when Stop is called.
    /// </summary>
    public static CancellationToken CancellationToken { get; } = new();

    public static StorageFile Publish(string senderName, string content, int cooldown = 30, int attempts = 3)
    {
        // Name and path are the same on every call, so two publishes give separate objects with
        // the same name. Tests keep the returned instance to watch its destination status.
        var file = new StorageFile { Name = "a.txt", Path = "/in/a.txt", Timestamp = DateTime.UtcNow, Status = FileStatus.Sending };
        // The file starts with one destination, senderName, at None. Tests then wait for that
        // entry to become Success.
        file.AddDestination(senderName, SendingStatus.None);
        // By default the sender gets a cooldown of 30 and a limit of 3 send attempts. The caller
        // can override both.
        EventAggregator.Instance.Publish(new SenderArgs { StorageFile = file, FileContent = content, SendCooldown = cooldown, MaxSendAttempts = attempts });
        return file;
    }

    private static IAliveCreator CreateAliveCreator()
    {
        var builder = new ContainerBuilder();
        builder.RegisterModule<AutofacSenderModule>();
        return builder.Build().Resolve<IAliveCreator>();
    }
}
