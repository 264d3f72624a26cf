/*
 * Carries the configuration, sender factory and sender aggregator that a sender component needs as
 * one injectable object; each is set once in the constructor and exposed read-only.
 */
using BraviRa.Factories.Interfaces;
using BraviRa.Models.Contents.Interfaces;
using BraviRa.Objects.Models.Configurations.Interfaces;
using BraviRa.Utilities.Interfaces;

namespace BraviRa.Models.Contents
{
    internal class SenderComponentContent : ISenderComponentContent
    {
        public SenderComponentContent(IAppConfiguration appConfiguration,
            ISenderFactory senderFactory,
            ISenderAggregator senderAggregator)
        {
            AppConfiguration = appConfiguration;
            SenderFactory = senderFactory;
            SenderAggregator = senderAggregator;
        }

        #region Properties

        public IAppConfiguration AppConfiguration { get; }
        public ISenderFactory SenderFactory { get; }
        public ISenderAggregator SenderAggregator { get; }

        #endregion
    }
}
