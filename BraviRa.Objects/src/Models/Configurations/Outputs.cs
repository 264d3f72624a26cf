/*
 * The configured senders grouped by kind, as stored under Outputs in the JSON; the lists start
 * empty and AliveInterval starts at 5 minutes.
 */
using System.Collections.Generic;
using System.Linq;
using BraviRa.Objects.Models.Configurations.Interfaces;
using BraviRa.Objects.Models.Configurations.Senders;

namespace BraviRa.Objects.Models.Configurations
{
    public class Outputs : IOutputs
    {
        public List<RemoteSenderModel> RemoteSenders { get; set; } = new List<RemoteSenderModel>();

        public List<DatabaseSenderModel> DatabaseSenders { get; set; } = new List<DatabaseSenderModel>();

        public List<SerialSenderModel> SerialSenders { get; set; } = new List<SerialSenderModel>();

        public int AliveInterval { get; set; } = 5;

        /// <summary>
        /// Every sender model, remote, database, then serial.
        /// </summary>
        public List<ISenderModel> ToList()
        {
            // Cast fixes the element type at ISenderModel so the other lists can be appended. The
            // result is a new list, so adding to it changes no configuration. Example: 2 remote, 1
            // database and 0 serial senders give 3 items, with the database one last.
            return RemoteSenders.Cast<ISenderModel>().Concat(DatabaseSenders).Concat(SerialSenders).ToList();
        }
    }
}
