/*
 * Collects the enabled sender models from the output configuration into one list, with remote
 * senders first, then database, then serial.
 */
using BraviRa.Objects.Models.Configurations.Interfaces;
using BraviRa.Utilities.Interfaces;
using System.Collections.Generic;
using System.Linq;

namespace BraviRa.Utilities
{
    internal class SenderAggregator : ISenderAggregator
    {
        /// <summary>
        /// Each GetSenders call appends to this list and nothing here clears it, so a second call
        /// adds the enabled senders again.
        /// </summary>
        public List<ISenderModel> SenderModels { get; }

        public SenderAggregator() => SenderModels = new List<ISenderModel>();

        public void GetSenders(IOutputs outputs)
        {
            // remote senders
            var enabledRS = outputs.RemoteSenders.Where(s => s.Enabled).ToList();
            foreach (var rs in enabledRS)
                SenderModels.Add(rs);

            // database senders
            var enabledDS = outputs.DatabaseSenders.Where(s => s.Enabled).ToList();
            foreach (var ds in enabledDS)
                SenderModels.Add(ds);

            // serial senders
            var enabledSS = outputs.SerialSenders.Where(s => s.Enabled).ToList();
            foreach (var ss in enabledSS)
                SenderModels.Add(ss);
        }
    }
}
