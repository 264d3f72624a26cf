namespace BraviRa.Objects.Enums;

/// <summary>
/// ByEvent (BOTH) runs a local and a periodical watcher on the same directory. A second spelling is
/// an alias of it; the order makes LOCAL, PERIODICAL and BOTH, which the wizard offers, the names
/// written for the values.
/// </summary>
public enum WatcherType
{
    LOCAL,
    Local = LOCAL,
    PERIODICAL,
    Periodical = PERIODICAL,
    BOTH,
    ByEvent = BOTH
}
