/*
 * Guards a file's per-sender state with a lock on the instance itself, so several sender threads
 * can query and change delivery status at once. The Destinations getter hands out a copy, so
 * changes to the returned dictionary do not reach the file; writes go through the locked methods
 * instead. Each sender's failures are counted in FailedDestinations, and a later success sets that
 * count back to zero. LastRead keeps the latest read result, and SetEmptyLastRead drops it only
 * while it is still the expected instance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BraviRa.Objects.Enums;
using Newtonsoft.Json;

namespace BraviRa.Objects.Models.Entities;

public class StorageFile : RawStorageFile
{
    public StorageFile()
    { }

    public StorageFile(RawStorageFile raw) : base(raw)
    { }

    #region Public Properties

    public override Dictionary<string, SendingStatus> Destinations
    {
        get
        {
            lock (this)
            {
                // The snapshot is built under the lock, so callers can iterate it while other
                // threads keep updating the file.
                return base.Destinations.ToDictionary(item => item.Key, item => item.Value);
            }
        }
        set
        {
            lock (this)
            {
                // Replaces the backing dictionary outright, whereas ReSetDestinations keeps the
                // same instance and refills it.
                base.Destinations = value;
            }
        }
    }

    #endregion

    #region Public Methods

    public void ReSetDestinations(Dictionary<string, SendingStatus> destination)
    {
        // A null argument leaves destinations untouched; an empty one clears them all.
        if (destination != null)
        {
            lock (this)
            {
                base.Destinations.Clear();
                foreach (var pair in destination)
                    base.Destinations[pair.Key] = pair.Value;
            }
        }
    }

    public bool NoneDestinationsFound()
    {
        lock (this)
        {
            // True only when there is no sender status and no failure count. ReSetDestinations
            // does not clear FailedDestinations, so a file that has failure counts still reports
            // destinations.
            return !base.Destinations.Any() && !FailedDestinations.Any();
        }
    }

    public bool AnyDestinationsValues(Func<SendingStatus, bool> func)
    {
        lock (this)
        {
            // On an empty dictionary this returns false, while AllDestinationsValues returns true.
            return base.Destinations.Values.Any(x => func(x));
        }
    }

    public bool AllDestinationsValues(Func<SendingStatus, bool> func)
    {
        lock (this)
        {
            return base.Destinations.Values.All(x => func(x));
        }
    }

    public void AddDestination(string key, SendingStatus value)
    {
        lock (this)
        {
            // Dictionary.Add throws ArgumentException if the sender already exists;
            // AddUpdateDestination overwrites instead.
            base.Destinations.Add(key, value);
        }
    }

    public bool ContainsValueDestination(SendingStatus value)
    {
        lock (this)
        {
            return base.Destinations.ContainsValue(value);
        }
    }

    public bool ContainsKeyDestination(string key)
    {
        lock (this)
        {
            return base.Destinations.ContainsKey(key);
        }
    }

    public bool CheckConditionDestination(string key, Func<SendingStatus, bool> func)
    {
        lock (this)
        {
            // The key check runs first, so func is not called and no KeyNotFoundException occurs
            // for an unknown sender.
            return base.Destinations.ContainsKey(key) &&
                   func(base.Destinations[key]);
        }
    }

    public void AddUpdateDestination(string key, SendingStatus value)
    {
        lock (this)
        {
            base.Destinations[key] = value;
        }
    }

    public void UpdateTimestamp()
    {
        // Uses UTC; IsOutdated and SenderArgs.IsSendCooldownPassed measure elapsed time from this
        // value. This write takes no lock.
        Timestamp = DateTime.UtcNow;
    }

    public void SetFileStatus(FileStatus fileStatus)
    {
        lock (this)
        {
            Status = fileStatus;
        }
    }
    
    public void SetSenderStatus(string senderName, SendingStatus sendingStatus)
    {
        lock (this)
        {
            base.Destinations[senderName] = sendingStatus;

            // only reset failed senders when moving to success state
            if (sendingStatus == SendingStatus.SUCCESS &&
                FailedDestinations.Any() &&
                FailedDestinations.ContainsKey(senderName)) FailedDestinations[senderName] = 0;
        }
    }

    public void SetSenderStatusAsFailed(string senderName)
    {
        lock (this)
        {
            base.Destinations[senderName] = SendingStatus.FAILED;
            // A missing entry is first created at zero, so the first failure gives 1, and three
            // failures in a row give 3.
            if (FailedDestinations.ContainsKey(senderName) == false) FailedDestinations[senderName] = 0;

            FailedDestinations[senderName] += 1;
        }
    }

    public bool IsOutdated()
    {
        // With DeleteAfterDays 5, a timestamp 6 days old gives 6 > 5 and the file is outdated; at
        // exactly 5 days it is not. A negative limit never expires.
        if (DeleteAfterDays >= 0)
            if ((DateTime.UtcNow - Timestamp).TotalDays > DeleteAfterDays)
                return true;

        return false;
    }

    /// <summary>
    ///     just returns the read results in other chunk of code,
    /// </summary>
    [JsonIgnore]
    public ReadFileResult LastRead
    {
        get
        {
            lock (this)
            {
                return _lastRead;
            }
        }
        set
        {
            lock (this)
            {
                _lastRead = value;
            }
        }
    }

    public void SetEmptyLastRead(ReadFileResult lastReadValue)
    {
        lock (this)
        {
            // ReadFileResult does not overload ==, so this compares references. It clears only if
            // no other thread has stored a newer result in the meantime.
            if (_lastRead == lastReadValue) _lastRead = null;
        }
    }

    #endregion

    /// <summary>
    ///     this will be used to received each file with its sender
    /// </summary>
    [JsonIgnore]
    public string SenderArgsFragment { get; set; }

    #region Private Members

    private ReadFileResult _lastRead;

    #endregion
}
