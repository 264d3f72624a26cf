/*
 * Exposes a list of ISenderModel entries and a void GetSenders call taking IOutputs.
 */
using BraviRa.Objects.Models.Configurations.Interfaces;
using System.Collections.Generic;

namespace BraviRa.Utilities.Interfaces
{
    public interface ISenderAggregator
    {
        List<ISenderModel> SenderModels { get; }
        void GetSenders(IOutputs outputs);
    }
}
