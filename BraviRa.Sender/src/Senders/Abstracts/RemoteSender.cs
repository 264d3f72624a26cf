/*
 * Sends file content to a remote endpoint either whole or as a series of parts. Each piece can be
 * wrapped in XML carrying a shared id, order and count, then goes to SendMessage for the transport
 * a derived class supplies. A derived Init has to fill Config, PacketSize and AliveInterval before
 * Send or SetAliveTimer runs, since both read them. Helpers set the encoding, start the alive
 * timer and build a DNS-flushing retry policy.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Timers;
using System.Xml.Linq;
using BraviRa.Objects.Models.EventAggregator;
using BraviRa.Objects.Models.Configurations.Interfaces;
using BraviRa.Objects.Models.Configurations.Senders;
using BraviRa.Objects.Models.Logger;
using BraviRa.Objects.Tokens.Interfaces;
using BraviRa.Sender.Senders.Interfaces;
using BraviRa.Sender.Utilities.Abstractions;
using Polly;

namespace BraviRa.Sender.Senders.Abstracts
{
    public abstract class RemoteSender: Sender, IRemoteSender
    {
        protected readonly IAliveCreator AliveCreator;
        private System.Timers.Timer _aliveTimer;
        /// <summary>
        /// Minutes between alive messages; SetAliveTimer multiplies it by 60000 to get the timer's
        /// milliseconds.
        /// </summary>
        protected int AliveInterval;
        protected RemoteSenderModel Config;
        protected int PacketSize;
        protected Encoding SenderEncoding;

        protected RemoteSender(IManualResetToken manualResetToken, ICancellationToken cancellationToken, IAliveCreator aliveCreator)
            : base(manualResetToken, cancellationToken)
        {
            AliveCreator = aliveCreator;
        }

        public override void Send(SenderArgs message)
        {
            // Parts are used only when PartOutData is set and the content is longer than a
            // positive PacketSize: with PacketSize 100, 250 characters go as five parts of 50,
            // while 80 characters go whole.
            if (Config.PartOutData && message.FileContent.Length > PacketSize && PacketSize > 0)
            {
                Logger.Trace("{SenderName} - SendPartialData", SenderName);
                SendPartialData(message);
            }
            else
            {
                Logger.Trace("{SenderName} - SendComplexData", SenderName);
                SendComplexData(message);
            }
        }

        public void SendComplexData(SenderArgs message)
        {
            // Each file gets one id: whole content goes as order 1 of count 1, while
            // SendPartialData shares its id across all parts of the file.
            Guid id = Guid.NewGuid();
            string outputData = Config.PackData ? PackData(id, DateTime.UtcNow, message.FileContent, message.StorageFile.Path, 1, 1) : message.FileContent;
            Logger.Trace("{SenderName} - SendComplexData - SendMessage", SenderName);
            SendMessage(message, outputData, 1, 1);
        }

        public void SendPartialData(SenderArgs message)
        {
            Guid id = Guid.NewGuid();

            List<string> parts = SplitIntoParts(message.FileContent);

            int count = parts.Count;
            int order = 1;

            Logger.Trace("{SenderName} - SendPartialData - Start iteration", SenderName);
            foreach (string data in parts)
            {
                string outputData = Config.PackData ? PackData(id, DateTime.UtcNow, data, message.StorageFile.Path, count, order) : data;
                Logger.Trace("{SenderName} - SendPartialData - SendMessage", SenderName);
                SendMessage(message, outputData, order, count);
                order++;

                // After each part, the last one included, the thread waits DelayTime milliseconds
                // or until either token's event is signalled, then goes on regardless.
                WaitHandle.WaitAny(new WaitHandle[] { ManualResetToken.ResetEventToken, CancellationToken.ResetEventToken }, Config.DelayTime);
                Logger.Trace("{SenderName} - SendPartialData - Wait competed", SenderName);
            }
        }

        public List<string> SplitIntoParts(string fileContent)
        {
            List<string> partialFilesList = new List<string>();
            try
            {
                // Parts hold PacketSize / 2 characters: PacketSize 21 gives 10 characters a part,
                // so 1000 characters make 100 parts. PacketSize 1 gives 0 and no parts.
                int partSize = PacketSize / 2;
                // Null or empty content, or a part size of zero, yields an empty list, so
                // SendPartialData then sends nothing.
                if (!string.IsNullOrEmpty(fileContent) && partSize > 0)
                {
                    for (int i = 0; i < fileContent.Length; i += partSize)
                    {
                        partialFilesList.Add(fileContent.Substring(i, Math.Min(partSize, fileContent.Length - i)));
                    }
                }
            }
            catch (Exception e)
            {
                // Any error is logged and the parts collected so far are returned.
                Logger.Error("Sender {SenderName}: Error while dividing data: {exception}", SenderName, e);
            }

            return partialFilesList;
        }

        /// <summary>
        /// Wraps one part in an element that tells the receiver how to join the parts back: the
        /// id they share, their order and count, the UTC time and the file's path.
        /// </summary>
        private static string PackData(Guid id, DateTime time, string data, string path, int count, int order)
        {
            return new XElement("Data", data,
                new XAttribute("Id", id),
                new XAttribute("UtcTime", time),
                new XAttribute("Path", path),
                new XAttribute("Order", order),
                new XAttribute("Count", count)).ToString();
        }

        public abstract override void Init(IOutputs config, string senderName);

        [DllImport("dnsapi.dll", EntryPoint = "DnsFlushResolverCache")]
        private static extern uint DnsFlushResolverCache();

        protected abstract void OnTimedEvent(object source, ElapsedEventArgs e);

        /// <summary>
        /// The base does nothing, so data reaches no endpoint unless a derived class overrides
        /// this.
        /// </summary>
        protected virtual void SendMessage(SenderArgs message, string outputData, int order, int count)
        {   }

        protected void SetEncoding()
        {
            try
            {
                SenderEncoding = Encoding.GetEncoding(Config.Encoding);
            }
            catch (Exception e)
            {
                // An unknown or unsupported encoding name falls back to ASCII rather than failing
                // Init.
                Logger.Error(e, "Cannot get {Config.Encoding}, setting default: ASCII, Available encodings: 'us-ascii', 'utf-8'", Config.Encoding);
                SenderEncoding = Encoding.ASCII;
            }
        }

        protected void SetAliveTimer()
        {
            // With AliveInterval 5 the timer fires every 300000 ms; an interval of 0 or less makes
            // the Timer constructor throw.
            _aliveTimer = new System.Timers.Timer(AliveInterval * 60000);
            _aliveTimer.Elapsed += OnTimedEvent;
            _aliveTimer.AutoReset = true;
            _aliveTimer.Enabled = true;
            // The first alive message goes out at once, on the caller's thread, instead of after a
            // full interval.
            OnTimedEvent(_aliveTimer, null);
        }

        protected Policy GetDnsFlushRetryPolicy()
        {
            // A SocketException is retried once, after it is logged and the Windows DNS resolver
            // cache is flushed so the host name is looked up afresh; other exceptions and a second
            // failure reach the caller.
            return Policy.Handle<SocketException>().Retry(1, onRetry: (exception, retryCount) => {
                Logger.Error(exception, "Sender {SenderName} : Cannot connect to the remote host. {retryCount} retry. Flushing dns", SenderName, retryCount);
                DnsFlushResolverCache();
            });
        }
    }
}
