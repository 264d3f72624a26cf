namespace BraviRa.Sender.Senders.Interfaces
{
    /// <summary>
    /// No members. It groups the TCP and UDP senders.
    /// </summary>
    public interface IRemoteSender : ISender
    {
    }
}
