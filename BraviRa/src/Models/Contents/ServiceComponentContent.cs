/*
 * Gathers six dependencies into one object with get-only properties, so a consumer receives
 * configuration, cancellation, validation and the three components together; nothing is validated
 * or created here, and null arguments are stored as given.
 */
using BraviRa.Components.Interfaces;
using BraviRa.Models.Contents.Interfaces;
using BraviRa.Objects.Models.Configurations.Interfaces;
using BraviRa.Objects.Tokens.Interfaces;
using BraviRa.Validators.Interfaces;

namespace BraviRa.Models.Contents
{
    /// <summary>
    /// Bundle of everything the top level service needs: configuration, cancellation, validation
    /// and the watcher, processor and sender components.
    /// </summary>
    internal class ServiceComponentContent : IServiceComponentContent
    {
        /// <summary>
        /// Each property is set exactly once here; with no setters the bundle cannot be changed
        /// after construction, though the objects it points to still can.
        /// </summary>
        public ServiceComponentContent(IAppConfiguration appConfiguration,
            ICancellationToken cancellationToken,
            IConfigurationValidator configurationValidator,
            IWatcherComponent watcherComponent,
            IProcessorComponent processorComponent,
            ISenderComponent senderComponent)
        {
            AppConfiguration = appConfiguration;
            CancellationToken = cancellationToken;
            ConfigurationValidator = configurationValidator;
            WatcherComponent = watcherComponent;
            ProcessorComponent = processorComponent;
            SenderComponent = senderComponent;
        }

        #region Properties

        public IAppConfiguration AppConfiguration { get; }
        /// <summary>
        /// The same cancellation token instance the caller passed in, so cancelling it elsewhere is
        /// visible through this property.
        /// </summary>
        public ICancellationToken CancellationToken { get; }
        public IConfigurationValidator ConfigurationValidator { get; }
        public IWatcherComponent WatcherComponent { get; }
        public IProcessorComponent ProcessorComponent { get; }
        public ISenderComponent SenderComponent { get; }

        #endregion
    }
}
