/*
 * Builds the set of output senders from configuration and later stops them. InitializeSenders asks
 * the aggregator to derive sender models from the configured outputs. For each model it reuses a
 * sender the factory already holds, or creates, initializes and registers a new one. StopSenders
 * calls Stop on the senders this component created.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BraviRa.Components.Interfaces;
using BraviRa.Models.Contents.Interfaces;
using static BraviRa.Objects.Models.Logger.Logger;
using BraviRa.Sender.Senders.Interfaces;

namespace BraviRa.Components;

internal class SenderComponent : ISenderComponent
{
    private readonly ISenderComponentContent _senderComponentContent;

    /// <summary>
    /// Holds only senders created by this instance; a sender already registered in the factory is
    /// logged but not added here.
    /// </summary>
    public List<ISender>? Senders { get; }

    public SenderComponent(ISenderComponentContent senderComponentContent)
    {
        Senders = new List<ISender>();
        _senderComponentContent = senderComponentContent;
    }

    public void InitializeSenders()
    {
        _senderComponentContent.SenderAggregator.GetSenders(_senderComponentContent.AppConfiguration.Outputs);

        foreach (var senderModel in _senderComponentContent.SenderAggregator.SenderModels)
            try
            {
                // The factory is keyed by type and name, so a second model with the same pair
                // reuses the existing sender instead of creating a duplicate.
                if (!_senderComponentContent.SenderFactory.TryGetSender(senderModel.SenderType, senderModel.Name, out var sender))
                {
                    sender = _senderComponentContent.SenderFactory.CreateSender(senderModel.SenderType);
                    // If Init throws, the catch below logs it, and the sender is neither
                    // registered in the factory nor added to Senders.
                    sender.Init(_senderComponentContent.AppConfiguration.Outputs, senderModel.Name);
                    _senderComponentContent.SenderFactory.TryAddSender(senderModel.SenderType, senderModel.Name, sender);
                    Senders?.Add(sender);
                    Info("Created {SenderType} sender: {SenderName}", senderModel.SenderType, senderModel.Name);
                }
                else
                {
                    Info("Mentioned {SenderType} sender: {SenderName} exist at the list", senderModel.SenderType, senderModel.Name);
                }
            }
            catch (Exception ex)
            {
                Error(ex, "Cannot create sender: {SenderName}", senderModel.Name);
            }

        // Logs both the number of distinct names and the total; for example, senders named A, A
        // and B give 2 distinct names out of 3.
        Info("Found {DistinctSendersCount} different sender names in senders collection ({SendersCount})", Senders?.Select(x => x.SenderName).Distinct().ToList().Count, Senders?.Count);
    }

    public void StopSenders()
    {
        try
        {
            foreach (var sender in Senders!)
            {
                sender.Stop();
            }
        }
        catch (Exception ex)
        {
            Error(ex, "Cannot stop senders");
        }
    }
}
