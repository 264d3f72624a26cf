/*
 * InitializeThread subscribes Enqueue to published SenderArgs and starts the Work thread. Enqueue
 * filters each message and copies it into _queue, and Work sends the messages that are due,
 * keeping each one queued until Send reports through SendResponse. The publisher's thread and the
 * worker share _queue under a lock, and _queued wakes the worker early. SenderName should be set
 * before InitializeThread, because it names the thread and Enqueue matches it against each file's
 * destinations from the first publish on.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using BraviRa.Objects.Enums;
using BraviRa.Objects.Models.Configurations.Interfaces;
using BraviRa.Objects.Models.EventAggregator;
using BraviRa.Objects.Models.Logger;
using BraviRa.Objects.Tokens.Interfaces;
using BraviRa.Sender.Senders.Interfaces;
using EventAggregatorModel;

namespace BraviRa.Sender.Senders.Abstracts
{
    /// <summary>
    /// Takes the published files that list this sender as a destination still None, and sends
    /// them on a thread of its own, each once its cooldown has passed, until it gets its response.
    /// </summary>
    public abstract class Sender : ISender
    {
        /// <summary>
        /// Longest sleep of the worker in ms, so a cooldown that ends with no new message is still
        /// noticed within a second.
        /// </summary>
        private const int QueueCheckInterval = 1000;

        protected readonly IManualResetToken ManualResetToken;
        protected readonly ICancellationToken CancellationToken;

        private readonly EventAggregator _eventAggregator = EventAggregator.Instance;
        /// <summary>
        /// Messages taken by this sender and not yet answered. Both threads touch it only under
        /// lock(_queue).
        /// </summary>
        private readonly List<SenderArgs> _queue = new List<SenderArgs>();
        private readonly AutoResetEvent _queued = new AutoResetEvent(false);
        private Subscription<SenderArgs> _subscription;
        private bool _stopped;
        /// <summary>
        /// Work clears it before each Send and reads it right after, so it tells whether that one
        /// call answered.
        /// </summary>
        private bool _responded;

        protected Sender(IManualResetToken manualResetToken, ICancellationToken cancellationToken)
        {
            ManualResetToken = manualResetToken;
            CancellationToken = cancellationToken;
        }

        public string SenderName { get; protected set; }

        public abstract void Init(IOutputs outputs, string senderName);

        /// <summary>
        /// Calls SendResponse on success and on the final failure only.
        /// </summary>
        public abstract void Send(SenderArgs message);

        /// <summary>
        /// Unsubscribing first stops new files from being queued, and setting _queued wakes the
        /// worker so it sees _stopped at once. A Send already running is not interrupted.
        /// </summary>
        public void Stop()
        {
            _eventAggregator.UnSubscribe(_subscription);
            _stopped = true;
            _queued.Set();
        }

        protected void InitializeThread()
        {
            // The subscription comes before the thread starts, so files published meanwhile are
            // queued rather than missed.
            _subscription = _eventAggregator.Subscribe<SenderArgs>(Enqueue);
            new Thread(Work) { IsBackground = true, Name = SenderName }.Start();
        }

        protected void SendResponse()
        {
            _responded = true;
            _eventAggregator.Publish(new SenderResponse());
        }

        private void Enqueue(SenderArgs message)
        {
            // Only a file whose entry for this sender is None passes, and a message without a
            // StorageFile is dropped. The status turns Processing next, so the same file published
            // again is not queued a second time.
            if (message.StorageFile?.CheckConditionDestination(SenderName, status => status == SendingStatus.None) != true)
                return;

            message.StorageFile.AddUpdateDestination(SenderName, SendingStatus.Processing);
            // Each destination counts its own attempts, so it queues arguments of its own.
            lock (_queue)
            {
                _queue.Add(new SenderArgs
                {
                    StorageFile = message.StorageFile,
                    FileContent = message.FileContent,
                    MaxSendAttempts = message.MaxSendAttempts,
                    SendCooldown = message.SendCooldown
                });
            }

            // Lets the worker try the new message without waiting out QueueCheckInterval. Several
            // Set calls before the worker waits wake it only once.
            _queued.Set();
        }

        private void Work()
        {
            while (!_stopped && !CancellationToken.IsCancellationRequested())
            {
                List<SenderArgs> due;
                lock (_queue)
                    due = _queue.Where(m => m.IsSendCooldownPassed()).ToList();

                foreach (var message in due)
                {
                    // Checked per message, so a long due list stops promptly.
                    if (_stopped || CancellationToken.IsCancellationRequested())
                        return;

                    _responded = false;
                    // An exception counts as a failure without a response unless Send called
                    // SendResponse before throwing: the message stays queued and is tried again
                    // after its cooldown.
                    try
                    {
                        Send(message);
                    }
                    catch (Exception e)
                    {
                        Logger.Error(e, "Sender {SenderName}: Cannot send {FilePath}", SenderName, message.StorageFile.Path);
                    }

                    if (_responded)
                    {
                        lock (_queue)
                            _queue.Remove(message);
                    }
                    else
                    {
                        // The cooldown counts from this failure.
                        message.StorageFile.UpdateTimestamp();
                    }
                }

                // Waits at most one second and wakes early on a new message, on Stop or on
                // cancellation; the loop condition then decides whether to go on.
                WaitHandle.WaitAny(new WaitHandle[] { _queued, CancellationToken.ResetEventToken }, QueueCheckInterval);
            }
        }
    }
}
