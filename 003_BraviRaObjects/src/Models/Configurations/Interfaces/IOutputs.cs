using System.Collections.Generic;
using BraviRa.Objects.Models.Configurations.Senders;

namespace BraviRa.Objects.Models.Configurations.Interfaces
{
    public interface IOutputs
    {
        List<RemoteSenderModel> RemoteSenders { get; set; }

        List<DatabaseSenderModel> DatabaseSenders { get; set; }

        List<SerialSenderModel> SerialSenders { get; set; }

        /// <summary>
        /// Minutes between two alive messages.
        /// </summary>
        int AliveInterval { get; set; }

        List<ISenderModel> ToList();
    }
}
