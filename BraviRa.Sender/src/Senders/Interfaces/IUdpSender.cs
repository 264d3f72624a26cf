namespace BraviRa.Sender.Senders.Interfaces
{
    /// <summary>
    /// No members. This is the UDP kind of IRemoteSender.
    /// </summary>
    public interface IUdpSender : IRemoteSender
    {
    }
}
