namespace BraviRa.Sender.Senders.Interfaces
{
    /// <summary>
    /// No members. This is the TCP kind of IRemoteSender.
    /// </summary>
    public interface ITcpSender : IRemoteSender
    {
    }
}
