/*
 * Internal read-only bundle for a service component, grouping app configuration, a cancellation
 * token, a configuration validator and the watcher, processor and sender components; it must stay
 * internal because it exposes the internal IConfigurationValidator.
 */
using BraviRa.Objects.Models.Configurations.Interfaces;
using BraviRa.Objects.Tokens.Interfaces;
using BraviRa.Components.Interfaces;
using BraviRa.Validators.Interfaces;

namespace BraviRa.Models.Contents.Interfaces
{
    internal interface IServiceComponentContent
    {
        IAppConfiguration AppConfiguration { get; }
        ICancellationToken CancellationToken { get; }
        IConfigurationValidator ConfigurationValidator { get; }
        IWatcherComponent WatcherComponent { get; }
        IProcessorComponent ProcessorComponent { get; }
        ISenderComponent SenderComponent { get; }        
    }
}
