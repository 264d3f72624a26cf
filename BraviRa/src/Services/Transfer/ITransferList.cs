/*
 * Contract for a collection of WatcherFile entries supporting single inserts, clearing, and
 * retrieval as a List.
 */
using BraviRa.Objects.Models.Entities;
using System.Collections.Generic;

namespace BraviRa.Services.Transfer
{
    public interface ITransferList
    {
        void Insert(WatcherFile watcherFile);
        void Clear();
        List<WatcherFile> GetFiles();
    }
}
