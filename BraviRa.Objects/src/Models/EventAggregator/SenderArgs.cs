/*
 * Carries a StorageFile and its content to a sender through the event aggregator. It also holds
 * the attempt limit, the attempts made so far and the seconds to wait between retries.
 */
using System;
using BraviRa.Objects.Models.Entities;
using EventAggregatorModel;

namespace BraviRa.Objects.Models.EventAggregator;

public class SenderArgs : IEventAggregatorItem
{
    #region Public Properties

    public StorageFile StorageFile { get; set; }
    
    public string FileContent { get; set; }

    public int MaxSendAttempts { get; set; } = 3;

    public int SendAttempts { get; set; }

    public int SendCooldown { get; set; } = 30;

    #endregion

    #region Public Methods

    public bool IsSendCooldownPassed()
    {
        // The first attempt always passes. Later attempts need more than SendCooldown seconds
        // since the file's Timestamp: with 30, 31 seconds passes and 30 does not. StorageFile must
        // be set once SendAttempts is nonzero.
        if (SendAttempts == 0) return true;
        if ((DateTime.UtcNow - StorageFile.Timestamp).TotalSeconds > SendCooldown) return true;

        return false;
    }
    #endregion
}
