/*
 * Read-only bundle for a sender component, exposing the app configuration, an ISenderFactory and
 * an ISenderAggregator through getters only.
 */
using BraviRa.Objects.Models.Configurations.Interfaces;
using BraviRa.Utilities.Interfaces;
using BraviRa.Factories.Interfaces;

namespace BraviRa.Models.Contents.Interfaces
{
    public interface ISenderComponentContent
    {
        IAppConfiguration AppConfiguration { get; }
        ISenderFactory SenderFactory { get; }
        ISenderAggregator SenderAggregator { get; }
    }
}
