/*
 * Contract creating an ISender from a SenderType; the Try methods add or look up senders keyed by
 * type and name and return a success flag.
 */
using BraviRa.Objects.Enums;
using BraviRa.Sender.Senders.Interfaces;

namespace BraviRa.Factories.Interfaces
{
    public interface ISenderFactory
    {
        ISender CreateSender(SenderType type);
        bool TryAddSender(SenderType type, string name, ISender sender);       
        bool TryGetSender(SenderType type, string name, out ISender sender);
    }
}
