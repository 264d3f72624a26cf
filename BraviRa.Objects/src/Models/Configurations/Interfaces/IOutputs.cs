/*
 * Read-only view of the configured senders by kind plus the alive interval; Outputs implements it
 * and each ISender gets it in Init.
 */
using System.Collections.Generic;
using BraviRa.Objects.Models.Configurations.Senders;

namespace BraviRa.Objects.Models.Configurations.Interfaces
{
    public interface IOutputs
    {
        List<RemoteSenderModel> RemoteSenders { get; }

        List<DatabaseSenderModel> DatabaseSenders { get; }

        List<SerialSenderModel> SerialSenders { get; }

        /// <summary>
        /// Minutes between two alive messages.
        /// </summary>
        int AliveInterval { get; }
    }
}
