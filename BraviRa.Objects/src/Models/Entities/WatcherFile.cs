/*
 * Describes a file seen by a named watcher, with equality over all four fields. It serves both as
 * its own IEquatable and as an IEqualityComparer, so an instance can be passed as the comparer to
 * a set or dictionary. The hash XORs the four field hashes and calls GetHashCode on Path and
 * WatcherName directly, so both must be non-null.
 */
using System;
using System.Collections.Generic;

namespace BraviRa.Objects.Models.Entities;

public class WatcherFile : IEquatable<WatcherFile>, IEqualityComparer<WatcherFile>
{
    public string Path { get; set; }

    public string WatcherName { get; set; }

    public int MaxReadAttempts { get; set; } = 3;

    public bool IsRetrieved { get; set; }

    #region Implementation of IEqualityComparer<WatcherFile>

    public bool Equals(WatcherFile? left, WatcherFile? right)
    {
        // Two nulls count as equal; exactly one null does not.
        if (left == null || right == null) return left == null && right == null;

        return string.Equals(left.Path, right.Path) &&
               string.Equals(left.WatcherName, right.WatcherName) &&
               left.MaxReadAttempts == right.MaxReadAttempts &&
               left.IsRetrieved == right.IsRetrieved;
    }

    public bool Equals(WatcherFile other)
    {
        if (other == null) return false;

        return string.Equals(Path, other.Path) &&
               string.Equals(WatcherName, other.WatcherName) &&
               MaxReadAttempts == other.MaxReadAttempts &&
               IsRetrieved == other.IsRetrieved;
    }

    /// <summary>
    /// Delegates to the item's own GetHashCode; a null item hashes to 0.
    /// </summary>
    public int GetHashCode(WatcherFile item)
    {
        return item != null
            ? item.GetHashCode()
            : 0;
    }

    public override bool Equals(object? obj)
    {
        return Equals(obj as WatcherFile);
    }


    public override int GetHashCode()
    {
        // IsRetrieved and MaxReadAttempts are part of the hash, so changing either one after
        // insertion into a hashed collection moves the item to a different bucket.
        return Path.GetHashCode() ^ WatcherName.GetHashCode() ^ MaxReadAttempts.GetHashCode() ^ IsRetrieved.GetHashCode();
    }

    #endregion
}
