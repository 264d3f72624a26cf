/*
 * Indexes StorageFile objects twice, by Path and by Hash, in two dictionaries that share one
 * private lock. This lets a file be found, or rejected as a duplicate, by either key. Public
 * methods take the lock and then call private helpers that assume it is already held. TryAdd
 * refuses a file whose path or hash is already present. Update and AddUpdate always overwrite, but
 * first move any entry stored under a key its file no longer has to that file's current Path or
 * Hash. Queries return list snapshots that stay valid after the lock is released.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BraviRa.Objects.Enums;
using BraviRa.Objects.Models.Logger;

namespace BraviRa.Objects.Models.Entities;

public class StorageFileManager
{
    #region Public Methods

    public StorageFileManager()
    {
        _object = new object();
        _dataByPath_All = new Dictionary<string, StorageFile>();
        _dataByHash_All = new Dictionary<string, StorageFile>();
    }

    /// <summary>
    ///     Get the all files
    /// </summary>
    public ICollection<StorageFile> GetAll()
    {
        lock (_object)
        {
            // Returns a new list, so the caller's iteration does not race later additions or
            // removals.
            return _dataByPath_All.Values.ToList();
        }
    }

    public ICollection<StorageFile> GetAllProcessing()
    {
        lock (_object)
        {
            return _dataByPath_All.Values.Where(file => file.Status == FileStatus.PROCESSING).ToList();
        }
    }

    public ICollection<StorageFile> GetAllNew()
    {
        lock (_object)
        {
            return _dataByPath_All.Values.Where(file => file.Status == FileStatus.NEW).ToList();
        }
    }

    /// <summary>
    /// Intended for a file whose Path or Hash was changed in place. Example: Path changes from "a"
    /// to "b" and oldPath is "a". ResetByPath finds the file under "a", removes that key and
    /// reinserts it under "b", then the next lines store it under "b" and its current hash.
    /// </summary>
    public void Update(string oldPath, string oldHash, string oldPreviousHash, StorageFile file)
    {
        lock (_object)
        {
            ResetByPath(oldPath, file);
            ResetByHash(oldHash, file);

            _dataByPath_All[file.Path] = file;
            _dataByHash_All[file.Hash] = file;
        }
    }

    private void ResetByPath(string path, StorageFile file)
    {
        // Skips an empty old key, and an old key equal to the current one ignoring case. The
        // dictionaries compare keys case-sensitively, so paths that differ only in case are not
        // re-keyed.
        if (!string.IsNullOrEmpty(path) && !string.Equals(path, file.Path, StringComparison.OrdinalIgnoreCase))
            if (_dataByPath_All.TryGetValue(path, out var storageFile))
            {
                _dataByPath_All.Remove(path);
                // Reinserts the entry that was found, not the argument, under that entry's own
                // current Path.
                _dataByPath_All[storageFile.Path] = storageFile;
            }
    }

    private void ResetByHash(string hash, StorageFile file)
    {
        if (!string.IsNullOrEmpty(hash) && !string.Equals(hash, file.Hash, StringComparison.OrdinalIgnoreCase))
            if (_dataByHash_All.TryGetValue(hash, out var storageFile))
            {
                _dataByHash_All.Remove(hash);
                _dataByHash_All[storageFile.Hash] = storageFile;
            }
    }

    public bool TryAdd(StorageFile file)
    {
        lock (_object)
        {
            // A clash on either key rejects the file and inserts nothing; otherwise both indexes
            // point to it.
            if (_dataByPath_All.ContainsKey(file.Path) || _dataByHash_All.ContainsKey(file.Hash)) return false;

            _dataByPath_All[file.Path] = file;
            _dataByHash_All[file.Hash] = file;
        }

        return true;
    }

    public void AddUpdate(ICollection<StorageFile> collection)
    {
        lock (_object)
        {
            // The whole batch runs under one lock, so other threads never see it half applied.
            foreach (var file in collection) AddUpdatePriv(file);
        }
    }

    public void AddUpdate(StorageFile file)
    {
        lock (_object)
        {
            AddUpdatePriv(file);
        }
    }

    public void MoveProcessingFilesToNew()
    {
        lock (_object)
        {
            // GetAll takes the same lock again, which Monitor allows on the owning thread. The
            // loop walks that snapshot, and SetFileStatus takes each file's own lock.
            foreach (var fileItem in GetAll().Where(f => f.Status == FileStatus.PROCESSING))
                fileItem.SetFileStatus(FileStatus.NEW);
        }
    }

    private void AddUpdatePriv(StorageFile file)
    {
        // Example: the entry stored under "a.txt" now has Path "b.txt", and a new file with Path
        // "a.txt" arrives. The old entry moves to "b.txt" and the new file takes "a.txt". If the
        // paths still match, the remove-and-reinsert leaves the same key, and the code below
        // overwrites it.
        if (_dataByPath_All.ContainsKey(file.Path) || _dataByHash_All.ContainsKey(file.Hash))
        {
            Logger.Logger.Trace("Duplicate file in storage file manager. Path : {FilePath}", file.Path);

            if (_dataByPath_All.TryGetValue(file.Path, out var storageFile))
            {
                _dataByPath_All.Remove(file.Path);
                _dataByPath_All[storageFile.Path] = storageFile;
                Logger.Logger.Trace("Updated file from Path collection for path : {PreviousPPath}", storageFile.Path);
            }

            if (_dataByHash_All.TryGetValue(file.Hash, out var storageFileByHash))
            {
                _dataByHash_All.Remove(file.Hash);
                _dataByHash_All[storageFileByHash.Hash] = storageFileByHash;
                Logger.Logger.Trace("Updated file from Hash collection for path : {PreviousHPath}", storageFileByHash.Path);
            }
        }

        _dataByPath_All[file.Path] = file;
        _dataByHash_All[file.Hash] = file;
    }

    /// <summary>
    ///     Clear the all status
    /// </summary>
    public void Clear()
    {
        lock (_object)
        {
            _dataByPath_All.Clear();
            _dataByHash_All.Clear();
        }
    }

    /// <summary>
    ///     Removes the specified collection from the data info.
    /// </summary>
    public void RemoveAll(ICollection<StorageFile> collection)
    {
        lock (_object)
        {
            foreach (var file in collection) RemoveOne(file);
        }
    }

    public void Remove(StorageFile file)
    {
        lock (_object)
        {
            RemoveOne(file);
        }
    }

    private void RemoveOne(StorageFile file)
    {
        // Removes by the file's current Path and Hash; entries under keys the file no longer has
        // are left in place.
        if (_dataByPath_All.ContainsKey(file.Path))
        {
            _dataByPath_All.Remove(file.Path);
            Logger.Logger.Trace("Removed from Path collection for path : {FilePath}", file.Path);
        }

        if (_dataByHash_All.ContainsKey(file.Hash))
        {
            _dataByHash_All.Remove(file.Hash);
            Logger.Logger.Trace("Removed from Hash collection for path : {FilePath}", file.Path);
        }
    }

    #endregion

    #region Private Members

    /// <summary>
    /// The single lock for both dictionaries, so the two indexes change together.
    /// </summary>
    private readonly object _object;

    private readonly Dictionary<string, StorageFile> _dataByPath_All;
    private readonly Dictionary<string, StorageFile> _dataByHash_All;
    #endregion
}
