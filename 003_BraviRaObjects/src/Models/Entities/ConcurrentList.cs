using System;
using System.Collections;
using System.Collections.Generic;

namespace BraviRa.Objects.Models.Entities;

/// <summary>
/// Only writes go through the lock. Reads, Contains, CopyTo, the indexer and enumeration all touch
/// the list unguarded, so they can race with a writer.
/// </summary>
public class ConcurrentList<T> : IList<T>
{
    #region Public Properties

    /// <summary>
    /// Count is read without the lock, so it can be stale against a concurrent Add or Remove.
    /// </summary>
    public int Count => _internalStorage.Count;

    public bool IsReadOnly { get; }

    #endregion

    #region .ctor

    public ConcurrentList()
    {
        _internalStorage = new List<T>();
    }

    #endregion

    #region Public Methods

    public int IndexOf(T item)
    {
        return _internalStorage.IndexOf(item);
    }

    public void Insert(int index, T item)
    {
        lock (SyncObject)
        {
            _internalStorage.Insert(index, item);
        }
    }

    public void RemoveAt(int index)
    {
        lock (SyncObject)
        {
            _internalStorage.RemoveAt(index);
        }
    }

    public int RemoveAll(Predicate<T> match)
    {
        lock (SyncObject)
        {
            return _internalStorage.RemoveAll(match);
        }
    }

    public void Add(T item)
    {
        lock (SyncObject)
        {
            _internalStorage.Add(item);
        }
    }

    public void Clear()
    {
        lock (SyncObject)
        {
            _internalStorage.Clear();
        }
    }

    public bool Contains(T item)
    {
        return _internalStorage.Contains(item);
    }

    public void CopyTo(T[] array, int arrayIndex)
    {
        _internalStorage.CopyTo(array, arrayIndex);
    }

    public bool Remove(T item)
    {
        lock (SyncObject)
        {
            return _internalStorage.Remove(item);
        }
    }

    /// <summary>
    /// This enumerates the live list, so a write during enumeration makes the enumerator throw
    /// InvalidOperationException.
    /// </summary>
    public IEnumerator<T> GetEnumerator()
    {
        return _internalStorage.GetEnumerator();
    }
    #endregion

    #region Private Methods

    IEnumerator IEnumerable.GetEnumerator()
    {
        return _internalStorage.GetEnumerator();
    }

    #endregion

    #region Private Members

    private readonly List<T> _internalStorage;
    /// <summary>
    /// The lock is static, so all lists of the same T share one lock.
    /// </summary>
    private static readonly object SyncObject = new();

    public T this[int index]
    {
        get => _internalStorage[index];
        // The indexer setter writes without taking the lock.
        set => _internalStorage[index] = value;
    }

    #endregion
}
