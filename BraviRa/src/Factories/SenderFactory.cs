/*
 * Builds Tcp, Udp, Serial and Database senders from one manual-reset token, one cancellation token
 * and one alive creator supplied at construction, and stores registered senders in four separate
 * dictionaries chosen by SenderType. Creating and registering are separate steps: CreateSender
 * returns an instance, TryAddSender stores it under a name, and TryGetSender later finds it with
 * the same type and name. Every sender built here gets the same token instances, so signalling or
 * cancelling through them reaches all of those senders at once.
 */
using BraviRa.Factories.Interfaces;
using BraviRa.Objects.Enums;
using BraviRa.Objects.Tokens.Interfaces;
using BraviRa.Sender.Senders;
using BraviRa.Sender.Senders.Interfaces;
using System.Collections.Generic;
using BraviRa.Sender.Utilities.Abstractions;

namespace BraviRa.Factories
{
    /// <summary>
    /// Creates senders and keeps one registry per transport, keyed by name.
    /// </summary>
    internal class SenderFactory : ISenderFactory
    {
        /// <summary>
        /// Handed to the Tcp, Udp and Serial senders only; DbSender is built without it.
        /// </summary>
        private readonly IAliveCreator _aliveCreator;
        private readonly ICancellationToken _cancellationToken;
        private readonly IManualResetToken _manualResetToken;
        /// <summary>
        /// Uses the default string comparer, so names are matched ordinally and case-sensitively:
        /// "Main" and "main" are two different names.
        /// </summary>
        private readonly Dictionary<string, ISender> _databaseSenders;
        private readonly Dictionary<string, ISender> _serialSenders;
        private readonly Dictionary<string, ISender> _tcpSenders;
        private readonly Dictionary<string, ISender> _udpSenders;

        public SenderFactory(IManualResetToken manualResetToken, 
            ICancellationToken cancellationToken, 
            IAliveCreator aliveCreator)
        {
            _manualResetToken = manualResetToken;
            _cancellationToken = cancellationToken;
            _aliveCreator = aliveCreator;

            // Nothing in this class removes entries, so a registered sender stays reachable for as
            // long as the factory exists.
            _tcpSenders = new Dictionary<string, ISender>();
            _udpSenders = new Dictionary<string, ISender>();
            _serialSenders = new Dictionary<string, ISender>();
            _databaseSenders = new Dictionary<string, ISender>();
        }

        /// <summary>
        /// An unknown type returns false with sender set to null.
        /// </summary>
        public bool TryGetSender(SenderType type, string name, out ISender sender)
        {
            switch (type)
            {
                case SenderType.Tcp:
                    // A null name makes the dictionary throw ArgumentNullException instead of
                    // returning false.
                    return _tcpSenders.TryGetValue(name, out sender);
                case SenderType.Udp:
                    return _udpSenders.TryGetValue(name, out sender);
                case SenderType.Serial:
                    return _serialSenders.TryGetValue(name, out sender);
                case SenderType.Database:
                    return _databaseSenders.TryGetValue(name, out sender);
                default:
                    sender = default;
                    break;
            }

            return false;
        }

        /// <summary>
        /// Never replaces an existing sender; a duplicate name returns false. Names are unique per
        /// transport, not across them. The dictionaries have no locking, so concurrent callers must
        /// synchronize.
        /// </summary>
        public bool TryAddSender(SenderType type, string name, ISender sender)
        {
            switch (type)
            {
                case SenderType.Tcp:
                    // This ContainsKey guard is what prevents replacement, because the indexer on
                    // the next line would otherwise overwrite: adding "a" twice keeps the first
                    // sender and the second call returns false. A null sender is stored as given,
                    // and TryGetSender then returns true with a null result.
                    if (_tcpSenders.ContainsKey(name))
                        return false;
                    _tcpSenders[name] = sender;
                    break;
                case SenderType.Udp:
                    if (_udpSenders.ContainsKey(name))
                        return false;
                    _udpSenders[name] = sender;
                    break;
                case SenderType.Serial:
                    if (_serialSenders.ContainsKey(name))
                        return false;
                    _serialSenders[name] = sender;
                    break;
                case SenderType.Database:
                    if (_databaseSenders.ContainsKey(name))
                        return false;
                    _databaseSenders[name] = sender;
                    break;
                default:
                    return false;
            }

            return true;
        }

        /// <summary>
        /// Returns a new unregistered sender each call, or null for an unknown type; call
        /// TryAddSender to keep it.
        /// </summary>
        public ISender CreateSender(SenderType type)
        {
            switch (type)
            {
                case SenderType.Tcp:
                    // Each call passes the same token and creator instances, so separately created
                    // senders are not isolated from each other's signalling or cancellation.
                    return new TcpSender(_manualResetToken, _cancellationToken, _aliveCreator);
                case SenderType.Udp:
                    return new UdpSender(_manualResetToken, _cancellationToken, _aliveCreator);
                case SenderType.Serial:
                    return new SerialSender(_manualResetToken, _cancellationToken, _aliveCreator);
                case SenderType.Database:
                    return new DbSender(_manualResetToken, _cancellationToken);
            }

            // Reached for any value outside the four named cases, such as an integer cast to
            // SenderType.
            return null;
        }
    }
}
