/*
 * Contract exposing a list of ISender objects plus parameterless InitializeSenders and StopSenders
 * calls.
 */
using BraviRa.Sender.Senders.Interfaces;
using System.Collections.Generic;

namespace BraviRa.Components.Interfaces
{
    public interface ISenderComponent
    {  
        List<ISender> Senders { get; }
        void InitializeSenders();
        void StopSenders();
    }
}
