/*
 * Contract that turns a WatcherFile with its FileInfo into a StorageFile and a StorageFile into
 * SenderArgs, and computes an MD5 hash string from a string.
 */
using System.IO;
using BraviRa.Objects.Models.Entities;
using BraviRa.Objects.Models.EventAggregator;

namespace BraviRa.Utilities.Interfaces
{
    public interface IMessageCreator
    {
        StorageFile PrepareStorageFile(WatcherFile watcherFile, FileInfo fileInfo);
        SenderArgs PrepareSenderArgs(StorageFile storageFile);
        string CalculateMd5Hash(string input);
    }
}
