/*
 * Persists and cleans up the list of stored files and reads watched files. Storage is saved as
 * indented JSON and loaded back through RawStorageFile into StorageFile objects; the delete
 * methods remove outdated or sent files from disk, with one overload for ConcurrentList and one
 * for any collection. Saving, loading and reading log their failures instead of throwing them.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using BraviRa.Objects.Models.Entities;
using BraviRa.Objects.Models.Logger;
using BraviRa.Utilities.Interfaces;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Serialization;

namespace BraviRa.Utilities
{
    public class FileManager : IFileManager
    {
        /// <summary>
        /// Static, so writes to the storage file are serialized across all FileManager instances.
        /// </summary>
        private static readonly object _syncObject = new object();

        public void DeleteOutdatedFiles(ConcurrentList<StorageFile> fileStorage)
        {
            var outdatedFiles = fileStorage.Where(x => x.IsOutdated()).ToList();
            // Only the files on disk are removed; the entries stay in the collection for the
            // caller to drop.
            foreach (var f in outdatedFiles)
                File.Delete(f.Path);
        }

        public void DeleteSentFiles(ConcurrentList<StorageFile> fileStorage)
        {
            // A sent file is deleted only when its DeleteIfSent flag is set.
            var outdatedFiles = fileStorage.Where(x => x.DeleteIfSent && x.Status == Objects.Enums.FileStatus.Sent)
                .ToList();
            foreach (var f in outdatedFiles)
                File.Delete(f.Path);
        }

        public void SaveStorageToFile<T>(T fileStorage, string path) where T : ICollection<StorageFile>
        {
            try
            {
                // Enums are written as camel-case strings; the converter also accepts integer enum
                // values.
                var toStore = JsonConvert.SerializeObject(fileStorage, Formatting.Indented,
                    new StringEnumConverter(new CamelCaseNamingStrategy(), true));
                lock (_syncObject)
                    using (var sw = new StreamWriter(path))
                    {
                        sw.Write(toStore);
                    }

                Logger.Trace("Saved {FileStorageCount} files", fileStorage.Count);
            }
            catch (Exception ex)
            {
                Logger.Error(ex, "Error while saving storage to file");
            }
        }

        public void DeleteOutdatedFiles<T>(T fileStorage) where T : ICollection<StorageFile>
        {
            var outdatedFiles = fileStorage.Where(x => x.IsOutdated()).ToList();
            foreach (var f in outdatedFiles)
                File.Delete(f.Path);
        }

        public void DeleteSentFiles<T>(T fileStorage) where T : ICollection<StorageFile>
        {
            var outdatedFiles = fileStorage.Where(x => x.DeleteIfSent && x.Status == Objects.Enums.FileStatus.Sent)
                .ToList();
            foreach (var f in outdatedFiles)
                File.Delete(f.Path);
        }

        public ICollection<StorageFile> LoadStorageFromFile(string path)
        {
            Logger.Info("Loading storage from file...");
            try
            {
                if (File.Exists(path))
                {
                    var toLoad = File.ReadAllText(path);

                    if (!string.IsNullOrEmpty(toLoad))
                    {
                        var storage =
                            JsonConvert.DeserializeObject<ICollection<RawStorageFile>>(toLoad);

                        // A file containing JSON null deserializes to null, so Select throws, the
                        // catch logs it and an empty list is returned.
                        return storage.Select(x => new StorageFile(x)).ToList();
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ex, "Cannot load storage from file");
            }

            // Reached when the file is missing, empty or unreadable, so callers always get a
            // non-null collection.
            return new List<StorageFile>();
        }

        public ReadFileResult ReadFromFile(WatcherFile file)
        {
            try
            {
                // FileReader is given the file's own MaxReadAttempts; if it still throws, a
                // default ReadFileResult is returned.
                return FileReader.Read(file.Path, file.MaxReadAttempts);
            }
            catch (Exception ex)
            {
                Logger.Warn("Cannot read file: {FilePath}", file.Path);
                Logger.Trace(ex.Message);
            }

            return new ReadFileResult();
        }
    }
}
