/*
 * Contract with one Insert call taking a WatcherFile and an includeOld flag.
 */
using BraviRa.Objects.Models.Entities;

namespace BraviRa.Services.Transfer
{
    public interface IStorageGuardian
    {
        void Insert(WatcherFile watcherFile, bool includeOld);
    }
}
