namespace BraviRa.Objects.Enums;

/// <summary>
/// A second spelling of a status is an alias of it, so a value set under one name is found under
/// the other. The order makes New, Processing and Processed the names written for the values.
/// </summary>
public enum FileStatus
{
    NEW,
    New = NEW,
    PROCESSING,
    Sending = PROCESSING,
    Processing = PROCESSING,
    Sent,
    Completed = Sent,
    Processed = Sent,
    FailedToSend,
    ReadingError
}
