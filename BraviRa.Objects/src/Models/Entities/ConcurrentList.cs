/*
 * Wraps one private List<T> and runs each IList<T> member against it while holding SyncObject, so
 * each single call is atomic. A sequence of calls is not: another thread can change the list
 * between them. Index and range errors come straight from List<T>, raised inside the lock.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace BraviRa.Objects.Models.Entities;

/// <summary>
/// Reads and writes go through the lock; enumeration walks a copy taken under it.
/// </summary>
public class ConcurrentList<T> : IList<T>
{
    #region Public Properties

    /// <summary>
    /// The value can be stale as soon as the lock is released, so reading Count and then calling
    /// this[Count - 1] can throw if another thread removed an item in between.
    /// </summary>
    public int Count
    {
        get
        {
            lock (SyncObject)
            {
                return _internalStorage.Count;
            }
        }
    }

    /// <summary>
    /// There is no setter and the constructor never assigns it, so it is always false.
    /// </summary>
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
        lock (SyncObject)
        {
            return _internalStorage.IndexOf(item);
        }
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

    /// <summary>
    /// The predicate runs while the lock is held, so a slow match delays every list of the same T
    /// until it returns.
    /// </summary>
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
        lock (SyncObject)
        {
            return _internalStorage.Contains(item);
        }
    }

    /// <summary>
    /// With 3 items, copying into an array of length 4 at arrayIndex 2 throws ArgumentException,
    /// since only 2 slots remain.
    /// </summary>
    public void CopyTo(T[] array, int arrayIndex)
    {
        lock (SyncObject)
        {
            _internalStorage.CopyTo(array, arrayIndex);
        }
    }

    public bool Remove(T item)
    {
        lock (SyncObject)
        {
            return _internalStorage.Remove(item);
        }
    }

    /// <summary>
    /// This enumerates a copy, so a write during enumeration does not disturb it.
    /// </summary>
    public IEnumerator<T> GetEnumerator()
    {
        lock (SyncObject)
        {
            // The copy costs one pass over the list per enumeration, and changes made afterwards
            // are not seen by it.
            return new List<T>(_internalStorage).GetEnumerator();
        }
    }
    #endregion

    #region Private Methods

    IEnumerator IEnumerable.GetEnumerator()
    {
        return GetEnumerator();
    }

    #endregion

    #region Private Members

    private readonly List<T> _internalStorage;
    /// <summary>
    /// The lock is static, so all lists of the same T share one lock.
    /// </summary>
    private static readonly object SyncObject = new();

    /// <summary>
    /// Get and set each lock on their own, so list[i] = list[i] + 1 run from two threads can lose
    /// one update.
    /// </summary>
    public T this[int index]
    {
        get
        {
            lock (SyncObject)
            {
                return _internalStorage[index];
            }
        }
        set
        {
            lock (SyncObject)
            {
                _internalStorage[index] = value;
            }
        }
    }

    #endregion
}
