using BraviRa.Objects.Models.Configurations.Interfaces;

namespace BraviRa.Sender.Senders.Interfaces
{
    /// <summary>
    /// One configured destination: Init reads its settings and starts it, Stop ends it.
    /// </summary>
    public interface ISender
    {
        string SenderName { get; }

        void Init(IOutputs outputs, string senderName);

        void Stop();
    }
}
