namespace BraviRa.Sender.Senders.Interfaces
{
    /// <summary>
    /// No members. It only tells serial senders apart from other ISender types.
    /// </summary>
    public interface ISerialSender : ISender
    {
    }
}
