namespace BraviRa.Objects.Enums;

/// <summary>
/// ByEvent (BOTH) runs a local and a periodical watcher on the same directory.
/// </summary>
public enum WatcherType
{
    Local,
    LOCAL = Local,
    Periodical,
    PERIODICAL = Periodical,
    ByEvent,
    BOTH = ByEvent
}
