namespace BraviRa.Objects.Enums;

/// <summary>
/// A destination's state for one file. A second spelling is an alias of it; the order makes
/// Success and Failed the names written for the values.
/// </summary>
public enum SendingStatus
{
    None,
    Processing,
    SUCCESS,
    Success = SUCCESS,
    Successful = SUCCESS,
    Failed,
    FAILED = Failed,
    Waiting
}
