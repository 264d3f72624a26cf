/*
 * Contract for a component that fetches and processes messages, handles unsent files, exposes its
 * file storage and can be stopped.
 */
using BraviRa.Objects.Models.Entities;

namespace BraviRa.Components.Interfaces
{
    public interface IProcessorComponent
    {
        StorageFileManager FileStorage { get; }

        void GetMessagesProcess();
        void ProcessingMessagesProcess();
        void Stop();

        void GetMessages();
        void ProcessMessages();
        void ProcessUnsentFiles();
    }
}
