/*
 * Bundles the configuration, tokens, file manager and message creator that processing code needs
 * into one object, so a single constructor argument carries them all; each value is set once in
 * the constructor and never replaced.
 */
using BraviRa.Models.Contents.Interfaces;
using BraviRa.Objects.Models.Configurations.Interfaces;
using BraviRa.Objects.Tokens.Interfaces;
using BraviRa.Utilities.Interfaces;

namespace BraviRa.Models.Contents
{
    public class ProcessorComponentContent : IProcessorComponentContent
    {
        public ProcessorComponentContent(IAppConfiguration appConfiguration,
            ICancellationToken cancellationToken,
            IAutoResetToken processingToken,
            IManualResetToken manualResetToken,
            IFileManager fileManager,
            IMessageCreator messageCreator)
        {
            CancellationToken = cancellationToken;
            AppConfiguration = appConfiguration;
            ProcessingAutoResetToken = processingToken;
            // StorageGuardian signals this manual-reset token after queuing files and checks
            // CancellationToken to stop its timer, so it needs both to be non-null.
            ManualResetToken = manualResetToken;
            FileManager = fileManager;
            MessageCreator = messageCreator;
        }

        #region Properties

        public ICancellationToken CancellationToken { get; }
        public IAppConfiguration AppConfiguration { get; }
        public IAutoResetToken ProcessingAutoResetToken { get; }
        public IManualResetToken ManualResetToken { get; }
        public IFileManager FileManager { get; }
        public IMessageCreator MessageCreator { get; }

        #endregion
    }
}
