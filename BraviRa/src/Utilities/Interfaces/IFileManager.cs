/*
 * Contract for StorageFile file work: reading a WatcherFile into a ReadFileResult, saving or
 * loading storage at a path, and deleting outdated or sent files. With a
 * ConcurrentList<StorageFile> argument, C# picks the non-generic delete overload over the generic
 * one.
 */
using BraviRa.Objects.Models.Entities;
using System.Collections.Generic;

namespace BraviRa.Utilities.Interfaces
{
    public interface IFileManager
    {
        void DeleteOutdatedFiles(ConcurrentList<StorageFile> fileStorage);
        void DeleteSentFiles(ConcurrentList<StorageFile> fileStorage);
        ReadFileResult ReadFromFile(WatcherFile file);
        void SaveStorageToFile<T>(T fileStorage, string path) where T : ICollection<StorageFile>;
        void DeleteOutdatedFiles<T>(T fileStorage) where T : ICollection<StorageFile>;
        void DeleteSentFiles<T>(T fileStorage) where T : ICollection<StorageFile>;
        ICollection<StorageFile> LoadStorageFromFile(string path);
    }
}
