/*
 * Read-only bundle for a processor component: app configuration, a cancellation token, auto-reset
 * and manual-reset tokens, a file manager and a message creator, all exposed through getters only.
 */
using BraviRa.Objects.Models.Configurations.Interfaces;
using BraviRa.Objects.Tokens.Interfaces;
using BraviRa.Utilities.Interfaces;

namespace BraviRa.Models.Contents.Interfaces
{
    public interface IProcessorComponentContent
    {
        ICancellationToken CancellationToken { get; }
        IAppConfiguration AppConfiguration { get; }
        IAutoResetToken ProcessingAutoResetToken { get; }
        IManualResetToken ManualResetToken { get; }
        IFileManager FileManager { get; }
        IMessageCreator MessageCreator { get; }     
    }
}
