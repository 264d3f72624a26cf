/*
 * Stores a file's name, path, content hash and length together with their previous values, a
 * timestamp, retention settings and per-sender delivery state. It is serialized with
 * Newtonsoft.Json: RemoveOldAtStart is left out and Status is written as its enum name. The copy
 * constructor carries every field across except FailedDestinations, which starts empty in the
 * copy.
 */
using System;
using System.Collections.Generic;
using BraviRa.Objects.Enums;
using BraviRa.Objects.Models.Configurations;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace BraviRa.Objects.Models.Entities;

public class RawStorageFile
{
    public string Name { get; set; }

    public string Path { get; set; }

    /// <summary>
    /// Default age limit in days, read by StorageFile.IsOutdated; a negative value turns age expiry
    /// off there.
    /// </summary>
    public int DeleteAfterDays { get; set; } = 5;

    public string Hash { get; set; }

    public string PreviousHash { get; set; } = string.Empty;

    public int LengthString { get; set; }

    public int PreviousLength { get; set; }

    public DateTime Timestamp { get; set; }

    public bool DeleteIfSent { get; set; }

    [JsonIgnore]
    public ExpirationFiles RemoveOldAtStart { get; set; }

    /// <summary>
    ///     Key => SenderName, Value => File Status to sender
    /// </summary>
    public virtual Dictionary<string, SendingStatus> Destinations { get; set; } = new();

    /// <summary>
    ///     Key => SenderName, Value => Quantity of failed senders
    /// </summary>
    public Dictionary<string, int> FailedDestinations { get; set; } = new();

    [JsonConverter(typeof(StringEnumConverter))]
    public FileStatus Status { get; set; }

    public RawStorageFile()
    { }

    public RawStorageFile(RawStorageFile other)
    {
        Name = other.Name;
        Path = other.Path;
        Hash = other.Hash;
        PreviousHash = other.PreviousHash;
        LengthString = other.LengthString;
        PreviousLength = other.PreviousLength;
        Timestamp = other.Timestamp;
        DeleteAfterDays = other.DeleteAfterDays;
        RemoveOldAtStart = other.RemoveOldAtStart;
        DeleteIfSent = other.DeleteIfSent;
        Status = other.Status;
        // Takes whatever other.Destinations returns: the same dictionary instance for a plain
        // RawStorageFile, or a fresh copy when other is a StorageFile, whose getter copies.
        // Because this is a virtual call, a StorageFile being built runs its locked setter here.
        Destinations = other.Destinations;
    }
}
