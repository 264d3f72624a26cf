/*
 * Groups the configuration and cancellation token that a watcher component needs into one
 * read-only object, so the container can supply both through a single constructor argument.
 */
using BraviRa.Models.Contents.Interfaces;
using BraviRa.Objects.Models.Configurations.Interfaces;
using BraviRa.Objects.Tokens.Interfaces;

namespace BraviRa.Models.Contents
{
    internal class WatcherComponentContent : IWatcherComponentContent
    {
        public WatcherComponentContent(IAppConfiguration appConfiguration,
            ICancellationToken cancellationToken)
        {
            AppConfiguration = appConfiguration;
            CancellationToken = cancellationToken;
        }

        #region Properties

        public IAppConfiguration AppConfiguration { get; }
        public ICancellationToken CancellationToken { get; }

        #endregion
    }
}
