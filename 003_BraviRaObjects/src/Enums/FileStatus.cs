namespace BraviRa.Objects.Enums;

/// <summary>
/// A second spelling of a status is an alias of the first, so a value set under one name is found
/// under the other.
/// </summary>
public enum FileStatus
{
    New,
    NEW = New,
    Processing,
    PROCESSING = Processing,
    Sending = Processing,
    Processed,
    Sent = Processed,
    Completed = Processed,
    FailedToSend,
    ReadingError
}
