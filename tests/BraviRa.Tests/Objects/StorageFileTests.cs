/*
 * Checks the per-destination sending state of StorageFile: status names that alias one value,
 * failure counting, copying of the Destinations dictionary, refusal of duplicate destinations and
 * age-based expiry.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BraviRa.Objects.Enums;
using BraviRa.Objects.Models.Entities;
using Xunit;

namespace BraviRa.Tests.Objects;

public class StorageFileTests
{
    [Fact]
    public void StatusSetUnderOneSpellingIsFoundUnderTheOther()
    {
        var file = new StorageFile();
        file.AddDestination("tcp", SendingStatus.None);

        // Successful, Success and SUCCESS are expected to compare equal, as are Sending and
        // PROCESSING. A destination that was never added fails the check instead of throwing.
        file.SetSenderStatus("tcp", SendingStatus.Successful);
        file.SetFileStatus(FileStatus.Sending);

        Assert.True(file.CheckConditionDestination("tcp", s => s == SendingStatus.Success));
        Assert.True(file.AllDestinationsValues(s => s == SendingStatus.SUCCESS));
        Assert.Equal(FileStatus.PROCESSING, file.Status);
        Assert.False(file.CheckConditionDestination("udp", s => s == SendingStatus.Success));
    }

    [Fact]
    public void FailuresCountUntilSuccessResetsThem()
    {
        var file = new StorageFile();

        // Each failure adds one to the destination's counter. Waiting leaves the counter alone,
        // and only a successful status sets it back to zero, so it reads 1, then 2, still 2, then
        // 0.
        file.SetSenderStatusAsFailed("tcp");
        file.SetSenderStatusAsFailed("tcp");
        Assert.Equal(2, file.FailedDestinations["tcp"]);
        Assert.Equal(SendingStatus.Failed, file.Destinations["tcp"]);

        file.SetSenderStatus("tcp", SendingStatus.Waiting);
        Assert.Equal(2, file.FailedDestinations["tcp"]);

        file.SetSenderStatus("tcp", SendingStatus.Successful);
        Assert.Equal(0, file.FailedDestinations["tcp"]);
    }

    [Fact]
    public void DestinationsAreASnapshotAndAddRefusesADuplicate()
    {
        var file = new StorageFile { Destinations = new Dictionary<string, SendingStatus> { ["tcp"] = SendingStatus.None } };

        // Destinations is expected to hand out a copy, so this write leaves the stored None
        // untouched.
        file.Destinations["tcp"] = SendingStatus.Failed;

        Assert.Equal(SendingStatus.None, file.Destinations["tcp"]);
        Assert.Throws<ArgumentException>(() => file.AddDestination("tcp", SendingStatus.None));
        Assert.False(file.NoneDestinationsFound());
    }

    [Fact]
    public void IsOutdatedAfterDeleteAfterDaysUnlessNegative()
    {
        // A timestamp three days back is past a two-day limit but within a four-day one. A
        // negative limit means the file is never outdated.
        var old = DateTime.UtcNow.AddDays(-3);

        Assert.True(new StorageFile { Timestamp = old, DeleteAfterDays = 2 }.IsOutdated());
        Assert.False(new StorageFile { Timestamp = old, DeleteAfterDays = 4 }.IsOutdated());
        Assert.False(new StorageFile { Timestamp = old, DeleteAfterDays = -1 }.IsOutdated());
    }
}
