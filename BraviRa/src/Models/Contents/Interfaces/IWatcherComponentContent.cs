/*
 * Read-only bundle for a watcher component holding just the app configuration and a cancellation
 * token.
 */
using BraviRa.Objects.Models.Configurations.Interfaces;
using BraviRa.Objects.Tokens.Interfaces;

namespace BraviRa.Models.Contents.Interfaces
{
    public interface IWatcherComponentContent
    {
        IAppConfiguration AppConfiguration { get; }
        ICancellationToken CancellationToken { get; }
    }
}
