/*
 * Contract exposing a list of IFileWatcher objects along with parameterless StartWatchers and
 * StopWatchers operations, neither of which returns a value.
 */
using System.Collections.Generic;
using BraviRa.Watchers.Interfaces;
using BraviRa.Services.Transfer;
using BraviRa.Sender.Senders.Interfaces;
using BraviRa.Components.Interfaces;

namespace BraviRa.Components.Interfaces
{
    public interface IWatcherComponent
    {
        List<IFileWatcher> FileWatchers { get; }
        void StartWatchers();
        void StopWatchers();
    }
}
