namespace BraviRa.Objects.Enums;

/// <summary>
/// A destination's state for one file. A second spelling is an alias of the first.
/// </summary>
public enum SendingStatus
{
    None,
    Processing,
    Success,
    SUCCESS = Success,
    Successful = Success,
    Failed,
    FAILED = Failed,
    Waiting
}
