namespace BraviRa.Sender.Senders.Interfaces
{
    /// <summary>
    /// No members. It only tells database senders apart from other ISender types.
    /// </summary>
    public interface IDbSender : ISender
    {
    }
}
