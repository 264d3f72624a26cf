using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using BraviRa.Components.Interfaces;
using BraviRa.Models.Contents.Interfaces;
using BraviRa.Objects.Enums;
using BraviRa.Objects.Models.Configurations.Directories;
using BraviRa.Objects.Models.Configurations.Interfaces;
using BraviRa.Objects.Models.Entities;
using BraviRa.Objects.Models.EventAggregator;
using BraviRa.Objects.Models.Logger;
using BraviRa.Services.Transfer;
using BraviRa.Validators;
using EventAggregatorModel;

namespace BraviRa.Components
{
    internal class ProcessorComponent : IProcessorComponent
    {
        private const string StorageName = "FileStorage.json";
        private const int ThreadSleepTime = 300;
        private readonly string _storageFullPath;
        private readonly IProcessorComponentContent _processorComponentContent;
        private readonly ITransferList _transferList;
        private readonly IAppConfiguration _config;
        private readonly EventAggregator _eventAggregator = EventAggregator.Instance;
        private readonly Subscription<SenderResponse> _subscriptionToken;

        /// <summary>
        /// Failed files processing logic variables 
        /// </summary>
        private DateTime _timeOfFailProcessing;

        private readonly int _failFileProcessingDelay;

        public StorageFileManager FileStorage { get; }

        public ProcessorComponent(IProcessorComponentContent processorComponentContent, ITransferList transferList)
        {
            _processorComponentContent = processorComponentContent;
            _config = processorComponentContent.AppConfiguration;
            _storageFullPath = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, StorageName));
            _transferList = transferList;
            FileStorage = new StorageFileManager();
            var loadedFileStorage = _processorComponentContent.FileManager.LoadStorageFromFile(_storageFullPath);
            // Expired sent files are deleted from disk and dropped from the loaded list before it
            // enters FileStorage, so they are never queued again.
            DeleteOldSentFiles(ref loadedFileStorage);
            DeleteOldFiles();
            FileStorage.AddUpdate(loadedFileStorage);
            // Files left in Processing by a stop or crash go back to New so they are sent again.
            FileStorage.MoveProcessingFilesToNew();
            _subscriptionToken = _eventAggregator.Subscribe<SenderResponse>(e =>
            {
                FileStatusChanged();
            });
            // Entries whose file no longer exists, including the ones just deleted, are dropped
            // before unsent files are requeued.
            DeleteNonExistingPaths();
            ProcessUnsentFiles();
            // protection from 0 time to process
            _failFileProcessingDelay =
                _processorComponentContent.AppConfiguration.FaildFileRetryDelay < 1
                    ? 5
                    : _processorComponentContent.AppConfiguration.FaildFileRetryDelay;
            // failed files are processed once every configured delay
            _timeOfFailProcessing = DateTime.Now.AddMinutes(_failFileProcessingDelay);
        }

        public void ProcessUnsentFiles()
        {
            foreach (var file in FileStorage.GetAll())
            {
                if (!file.NoneDestinationsFound())
                {
                    var newValues = new Dictionary<string, SendingStatus>();
                    if (file.AnyDestinationsValues((x) => x == SendingStatus.None || x == SendingStatus.Processing || x == SendingStatus.Waiting))
                    {
                        // At start, a destination left in Processing or Waiting was interrupted by
                        // the stop, so it goes back to None. Success and Failed values are kept.
                        file.SetFileStatus(FileStatus.New);
                        foreach (var destination in file.Destinations)
                        {
                            newValues.Add(destination.Key, destination.Value == SendingStatus.Processing || destination.Value == SendingStatus.Waiting ? SendingStatus.None : destination.Value);
                        }
                        file.ReSetDestinations(newValues);
                    }
                }
            }
            _processorComponentContent.FileManager.SaveStorageToFile(FileStorage.GetAll(), _storageFullPath);
        }

        /// <summary>
        /// Load failed files from storage and sets new statuses so this files will be processed again
        /// Set statuses depends on destination value.
        /// If all files are new or processing it means that problem was somewhere higher when processing files 
        /// It can mean that encryption key misses or file has been in processing when service was stopped/crushed
        /// Otherwise when destination is new or Processing but also contains failed destination it means that file was not sent by proper TOs and will retry to process it
        /// If all destinations are failed than file wont be resend we can do nothing in that situation
        /// </summary>
        private void ProcessFailedFiles()
        {
            // Failed files are retried at most once per delay; until the deadline passes this
            // returns at once, even though ProcessMessages calls it on every pass.
            if (_timeOfFailProcessing > DateTime.Now)
            {
                return;
            }

            // The next deadline is set before any work, so an exception further down still waits a
            // full delay before the next attempt.
            _timeOfFailProcessing = DateTime.Now.AddMinutes(_failFileProcessingDelay);
            Logger.Trace("Processing Failed Files started");
            var files = FileStorage.GetAll().Where(f => f.Status == FileStatus.FailedToSend).ToList();
            if (files.Any())
            {
                // list may contains same file multiple times
                Logger.Trace("Found Failed {FailedFilesCount} files",  files.Count);
                foreach (var file in files)
                {
                    if (!file.NoneDestinationsFound())
                    {
                        Logger.Trace("Updating failed status of: {FilePath}", file.Path);
                        var newValues = new Dictionary<string, SendingStatus>(); 
                        // Retry only when something is still pending. Failed destinations go back
                        // to None so they are sent again. Success destinations keep their value,
                        // so a file that reached two of three destinations is resent only to the
                        // one that failed.
                        if (file.AnyDestinationsValues((x) => x == SendingStatus.None || x == SendingStatus.Processing))
                        {
                            Logger.Trace("We are updating destination(sending) statuses. So this file will be processed in the future");
                            file.SetFileStatus(FileStatus.New);
                            
                            foreach (var destination in file.Destinations)
                            {
                                if (destination.Value == SendingStatus.Failed)
                                {
                                    newValues.Add(destination.Key, SendingStatus.None);
                                }
                                else
                                {
                                    newValues.Add(destination.Key, destination.Value);
                                }
                            }
                            
                            file.ReSetDestinations(newValues);
                        }
                        else if (file.AllDestinationsValues((x) => x == SendingStatus.Failed || x == SendingStatus.Success))
                        {
                            Logger.Trace(
                                "All destination statuses are failed or success. This file will be ignored");
                        }
                        else
                        {
                            var statusesToDisplay = string.Join(", ", file.Destinations.Values.Distinct().Select(x => x.ToString()).ToArray());
                            Logger.Trace("Statuses in file: {Statuses}...", statusesToDisplay);
                        }
                        Logger.Trace("Updating failed file ended");
                    }
                }
                _processorComponentContent.FileManager.SaveStorageToFile(FileStorage.GetAll(), _storageFullPath);
            }
            Logger.Trace("Processing failed files ended");
        }

        /// <summary>
        /// Check modified files from watcher 
        /// if there is file in transferList proper handle it 
        /// files have to be preprocessed. We compare new files with already processed files
        /// </summary>
        public void GetMessagesProcess()
        {
            while (!_processorComponentContent.CancellationToken.IsCancellationRequested())
            {
                using (NLog.ScopeContext.PushProperty("LogSource", " Files reader |"))
                {
                    WaitHandle.WaitAny(new[]
                    {
                        _processorComponentContent.ManualResetToken.ResetEventToken,
                        _processorComponentContent.CancellationToken.ResetEventToken,
                    });
                    // The event is reset before the list is read. A watcher signal that arrives
                    // during GetMessages sets it again, so the next pass picks those files up.
                    _processorComponentContent.ManualResetToken.ResetEvent();
                    GetMessages();
                }
            }
        }
        
        public void GetMessages()
        {
            var isNewAdded = false;
            // The transfer list is copied and cleared together, so each reported file is handled
            // once. Duplicates reported by the same watcher are removed by Distinct.
            var list = _transferList.GetFiles().Distinct().ToList();
            _transferList.Clear();
            try
            {
                if (!list.Any()) return;
                // One path may be reported by several watchers. The grouping lets AddToStorage
                // merge the destinations of every watcher that saw it.
                var grouped = list.GroupBy(w => w.Path).ToDictionary(x => x.Key, y => y.Distinct());
                foreach (var watcherFile in list)
                {
                    if (File.Exists(watcherFile.Path))
                    {
                        if (AddToStorage(watcherFile, grouped))
                        {
                            isNewAdded = true;
                        }
                    }
                }

                // Storage is saved and the processing thread woken only when at least one file was
                // actually added.
                if (isNewAdded)
                {
                    _processorComponentContent.FileManager.SaveStorageToFile(FileStorage.GetAll(), _storageFullPath);
                    _processorComponentContent.ProcessingAutoResetToken.SetEvent();
                }
            }
            catch (Exception e)
            {
                Logger.Error(e, "Cannot prepare file in processor");
            }
        }

        /// <summary>
        /// Decision system which will process and send messages to bus
        /// </summary>
        public void ProcessingMessagesProcess()
        {
            while (!_processorComponentContent.CancellationToken.IsCancellationRequested())
            {
                using (NLog.ScopeContext.PushProperty("LogSource", " Message Processor |"))
                {
                    Logger.Info("Processing alive. Waiting for messages...");
                    WaitHandle.WaitAny(new WaitHandle[]
                    {
                        _processorComponentContent.ProcessingAutoResetToken.ResetEventToken,
                        _processorComponentContent.CancellationToken.ResetEventToken
                    }, ThreadSleepTime * 1000);
                    ProcessMessages();
                }
            }
        }

        public void ProcessMessages()
        {
            StorageFile file = null;
            // Each pass takes the first file still in New status. The loop ends only when none is
            // left, so each file must leave New status: by being published, or by being set to
            // FailedToSend below or in the catch.
            do
            {
                try
                {
                    file = FileStorage.GetAll()
                        .FirstOrDefault(x => x.Status == FileStatus.New);
                    if (file != null && file.Destinations.Any())
                    {
                        PublishMessage(file);
                    }
                    // A file that has no destinations, or that was gone before it was read, was not
                    // published and is still New.
                    if (file?.Status == FileStatus.New)
                    {
                        file.SetFileStatus(FileStatus.FailedToSend);
                    }
                }
                catch (Exception e)
                {
                    Logger.Error(e, "Cannot prepare message to send");
                    if (file != null)
                    {
                        Logger.Trace("Failed for {FilePath}", file.Path);
                        // Marking the file FailedToSend takes it out of the New query, so the loop
                        // moves on, and ProcessFailedFiles picks it up after the retry delay.
                        file.SetFileStatus(FileStatus.FailedToSend);
                    }
                }
            } while (file != null);
            // After sending come retry, removal of outdated files, status update, removal of sent
            // files and dropping entries whose file is gone. The storage is saved last so the file
            // reflects all of these.
            ProcessFailedFiles();
            _processorComponentContent.FileManager.DeleteOutdatedFiles(FileStorage.GetAll());
            UpdateStatuses();
            _processorComponentContent.FileManager.DeleteSentFiles(FileStorage.GetAll());
            DeleteNonExistingPaths();
            _processorComponentContent.FileManager.SaveStorageToFile(FileStorage.GetAll(), _storageFullPath);
        }

        public void Stop()
        {
            // The handler is unsubscribed before the final save, so a late sender response does
            // not update or save storage after it. The cancellation comes last.
            _eventAggregator.UnSubscribe(_subscriptionToken);
            _processorComponentContent.FileManager.SaveStorageToFile(FileStorage.GetAll(), _storageFullPath);
            _processorComponentContent.CancellationToken.Cancel();
        }

        private void DeleteNonExistingPaths()
        {
            Logger.Trace("Removing non existing files from storage...");
            FileStorage.RemoveAll(FileStorage.GetAll().Where(x => !File.Exists(x.Path)).ToList());
        }

        /// <summary>
        /// Events handler. Listen for response of file which has been sent. 
        /// Updates statuses and saves storage
        /// </summary>
        private void FileStatusChanged()
        {
            // Called on every SenderResponse, so statuses are saved as soon as a destination
            // reports back, without waiting for the next processing pass. The files reader is
            // woken to take in what changed while its file was being sent.
            using (NLog.ScopeContext.PushProperty("LogSource", " Message processor |"))
            {
                UpdateStatuses();
                _processorComponentContent.FileManager.SaveStorageToFile(FileStorage.GetAll(), _storageFullPath);
                _processorComponentContent.ManualResetToken.SetEvent();
            }
        }
#region InternalMethods
        /// <summary>
        /// Function which prepare file to send. Find duplicated file or same file with other content.
        /// if actual_file in storage has a status current status of file is processed when new file come 
        /// we have to remove processed file and store actual_file with new properties. status set to new setup prev_hash, prev_size, new destinations that the file has been sent to
        /// if current file is Faild or New than we simple override its prev_hash and prev_length when more file come and remove file with needless fragment
        /// </summary>
        /// <param name="watcherFile">File which has been changed</param>
        /// <param name="grouped">watcher files grouped by path</param>
        /// <returns></returns>
        private bool AddToStorage(WatcherFile watcherFile, Dictionary<string, IEnumerable<WatcherFile>> grouped)
        {
            var fileInfo = new FileInfo(watcherFile.Path);
            // A zero-length file may still be opening for write. It is checked again once after
            // one second and ignored only if it is still empty.
            if (fileInfo.Length.Equals(0))
            {
                Thread.Sleep(1000);
                fileInfo = new FileInfo(watcherFile.Path);
                if (fileInfo.Length.Equals(0))
                {
                    Logger.Trace("File is empty, ignoring");
                    return false;
                }
            }
            var preparedStorageFile = _processorComponentContent.MessageCreator.PrepareStorageFile(watcherFile, fileInfo);
            if (preparedStorageFile == null)
            {
                Logger.Trace("Failed prepare storage file: {WatcherFilePath}", watcherFile.Path);
                return false; //failed to prepare file to relay
            }

            // Same hash and same length as an entry already stored means the content was already
            // taken in, so it is not queued again.
            if (FileStorage.GetAll().Any(f => f.Hash == preparedStorageFile.Hash && f.LengthString == preparedStorageFile.LengthString))
            {
                Logger.Trace("File duplicated, ignoring file {StorageFilePath}", preparedStorageFile.Path);
                preparedStorageFile.SetEmptyLastRead(preparedStorageFile.LastRead);
                return false; // the file is duplicated. same name, size and md5 hash
            }

            var storageSameFileWithDifferentContent = FileStorage.GetAll()
                .FirstOrDefault(f => f.Name == preparedStorageFile.Name && (f.Hash != preparedStorageFile.Hash || (f.LengthString != preparedStorageFile.LengthString)));
            if (storageSameFileWithDifferentContent != null)
            {
                Logger.Trace("File with same name was found but length is different. File : {StorageFilePath}", preparedStorageFile.Path);
                if (storageSameFileWithDifferentContent.LengthString == 0)
                {
                    Logger.Trace("WARN# Actual we storage file with string size 0. File : {StorageFilePath}", preparedStorageFile.Path);
                }
                if (storageSameFileWithDifferentContent.PreviousLength == 0)
                {
                    Logger.Trace("WARN# Actual we update storage file with previous length 0. File : {StorageFilePath}", preparedStorageFile.Path);
                }
                // An entry with the same name is still being sent. The new content goes back to the
                // transfer list rather than replacing the entry in flight, and is taken in at a
                // pass after a sender has answered.
                if (storageSameFileWithDifferentContent.Status == FileStatus.Sending)
                {
                    _transferList.Insert(watcherFile);
                    return false;
                }
                else if (storageSameFileWithDifferentContent.Status == FileStatus.Processed)
                {
                    /*
                     * cause file doesn't have any properties when we write it and watcher detect change
                     * We are sending file with new content but we don't know is file stopped to write or only this fragment was written
                     * we have to wait until file is writen
                     * with this we set previous metadata to new file and then we normaly remove old file 
                     */
                    preparedStorageFile.PreviousLength = storageSameFileWithDifferentContent.LengthString;
                    preparedStorageFile.PreviousHash = storageSameFileWithDifferentContent.Hash;
                }
                else if (storageSameFileWithDifferentContent.Status == FileStatus.New || storageSameFileWithDifferentContent.Status == FileStatus.FailedToSend)
                {
                    // The stored entry was never sent, so its own previous length and hash still
                    // mark what was last sent. Carrying them over makes the next fragment start
                    // from there and not from the unsent version.
                    preparedStorageFile.PreviousLength = storageSameFileWithDifferentContent.PreviousLength;
                    preparedStorageFile.PreviousHash = storageSameFileWithDifferentContent.PreviousHash;
                }

                // Only one entry per name is kept. The old one is removed once its previous
                // metadata has been carried over.
                FileStorage.Remove(storageSameFileWithDifferentContent);
            }

            if (FileStorage.TryAdd(preparedStorageFile))
            {
                Logger.Trace("File added to storage");
            }
            else
            {
                Logger.Warn("File exist in storage. We will update it {StorageFilePath}", preparedStorageFile.Path);
                FileStorage.AddUpdate(preparedStorageFile);
                Logger.Info("File has been updated");
            }

            var mappings = _config.Assignments.Where(a => a.Key == watcherFile.WatcherName).ToList();
            if (mappings.Any())
            {
                Logger.Trace("Assigning destinations to file starts");
                foreach (var mapping in mappings)
                {
                    foreach (var destination in mapping.Value)
                    {
                        preparedStorageFile.AddDestination(destination, SendingStatus.None);
                    }
                }

                Logger.Trace("Assigning destinations to file has been done");
            }

            // When more than one watcher reported this path, destinations from all of their
            // assignments are added, each destination only once.
            if (grouped.TryGetValue(watcherFile.Path, out var files) && files.Count() > 1)
            {
                mappings = _config.Assignments
                    .Where(a => files.Any(w => w.WatcherName == a.Key)).ToList();
                foreach (var mapping in mappings)
                {
                    foreach (var destination in mapping.Value)
                    {
                        if (preparedStorageFile.Destinations.All(des => !string.Equals(des.Key, destination)))
                        {
                            preparedStorageFile.AddDestination(destination, SendingStatus.None);
                        }
                    }
                }
            }

            // With incremental sending only the part written since the previous send goes out,
            // worked out from PreviousLength and PreviousHash.
            if (_config.IncrementalSending)
            {
                PrepareSenderArgsForIncrementalSending(preparedStorageFile);
            }
            return true;
        }
        /*
         *  - this function prepare sender_fragment for watcher events when configured incremental sending type(file will be sent only new fragments)
         *      * checks if old length is '0' or if file buffer clears and start writing again on the same actual_file
         *      * if old length is not updated, set content to EmptyLastRead cause we don't have any content to send
         */
        private void PrepareSenderArgsForIncrementalSending(StorageFile storageFile)
        {
            var lastRead = storageFile.LastRead;
            if (storageFile.PreviousLength != 0)
            {
                // check file is not only truncated but also if previous length is smaller than new length
                if (storageFile.PreviousLength < storageFile.LengthString)
                {
                    // this method checks if file is only changed or rewrited(it checks previous hash and calculate string hash between previous and current length and set new fragment to sender fragment)
                    // see more in method UpdateSenderArgsFragmentByLastFragment(StorageFile storageFile)
                    UpdateSenderArgsFragmentByLastFragment(storageFile);
                    // On this path SenderArgsFragment stays as
                    // UpdateSenderArgsFragmentByLastFragment left it. If the prefix hash did not
                    // match, it is not changed here.
                    storageFile.SetEmptyLastRead(lastRead);
                    return;
                }

                Logger.Trace("File content has not been updated. PreviousLength : {StorageFilePreviousLength}, LengthString : {StorageFileLengthString}", storageFile.PreviousLength, storageFile.LengthString);
            }
            else
            {
                Logger.Trace("File content has not been updated. StorageFile.PreviousLength : {storageFile.PreviousLength}, LengthString : {storageFile.LengthString}", storageFile.PreviousLength, storageFile.LengthString);
            }
            
            storageFile.SetEmptyLastRead(lastRead);
            storageFile.SenderArgsFragment = null;
        }

        private bool UpdateSenderArgsFragmentByLastFragment(StorageFile storageFile)
        {
            // The first PreviousLength characters must hash to PreviousHash. That shows the file
            // was appended to and not rewritten.
            var sub = storageFile.LastRead.FileContent.Substring(0, storageFile.PreviousLength);
            if (_processorComponentContent.MessageCreator.CalculateMd5Hash(sub) == storageFile.PreviousHash)
            {
                // For example, PreviousLength 100 and LengthString 150 give Substring(100, 50),
                // the 50 characters appended since the last send.
                storageFile.SenderArgsFragment = storageFile.LastRead.FileContent.Substring(storageFile.PreviousLength, storageFile.LengthString - storageFile.PreviousLength);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Function publish message to the event aggregator
        /// </summary>
        /// <param name="file"></param>
        private void PublishMessage(StorageFile file)
        {
            file.UpdateTimestamp();
            var args = _processorComponentContent.MessageCreator.PrepareSenderArgs(file);
            _eventAggregator.Publish(args);
            Logger.Trace("Published message ({SenderArgsStorageFilePath})", args?.StorageFile?.Path ?? "empty path");
        }

        /// <summary>
        /// Update statuses of currently Processing Messages. 
        /// </summary>
        private void UpdateStatuses()
        {
            try
            {
                Logger.Trace("Updating file statuses...");
                var files = FileStorage.GetAllProcessing();
                foreach (var file in files)
                {
                    // A file becomes Processed only when no destination is still None or
                    // Processing and at least one has succeeded. A mix of Success and Failed
                    // therefore counts as Processed.
                    if (!file.AnyDestinationsValues((x) =>
                        x == SendingStatus.Processing || x == SendingStatus.None))
                    {
                        if (file.AnyDestinationsValues((x) => x == SendingStatus.Success))
                        {
                            file.SetFileStatus(FileStatus.Processed);
                        }
                    }
                    // FailedToSend is set only when every destination failed. This runs after the
                    // Processed check, so it is the one that applies when both could.
                    if (file.AllDestinationsValues((x) => x == SendingStatus.Failed))
                    {
                        Logger.Trace("File status set to Failed for {FilePath}", file.Path);
                        file.SetFileStatus(FileStatus.FailedToSend);
                        foreach (var kv in file.FailedDestinations)
                        {
                            Logger.Trace("Destination : {FailedKey} ({FailedValue})", kv.Key, kv.Value);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Logger.Error(e, "Cannot update file status");
            } 
        }
        /// <summary>
        /// Remove sent files on boot (based on app configuration)
        /// </summary>
        /// <param name="files"></param>
        private void DeleteOldSentFiles(ref ICollection<StorageFile> files)
        {
            // Watcher with SentDate on that will be removing files should be always active
            // Cause we have to know when file deletion starts
            var directories = _processorComponentContent.AppConfiguration.Directories.Where(w => w.Enabled).Where(d =>
                (d.RemoveOldAtStart?.ExpirationForSentDate ?? 0) > 0 &&
                (d.RemoveOldAtStart?.FilterBySentDate ?? false)).ToList();
            if (directories.Any())
            {
                var validator = new FileExpirationValidator();
                Logger.Info("Removing sent files at start");
                foreach (var watcherDirectory in directories)
                {
                    /*
                     * here find all files in directory not only filtered files from storage,
                     * cause watcherDirectory.filter can be changed after upgrade and files will be stocked in directory forever
                     */
                    var filesInfo = FindFiles(watcherDirectory);
                    var list = files.ToList();
                    files.Clear();
                    foreach (var file in list)
                    {
                        if (filesInfo.ContainsKey(file.Path) &&
                            validator.CheckIfExpiredSentTime(file, watcherDirectory.RemoveOldAtStart))
                        {
                            Logger.Trace("Removing file: {FilePath}", file.Path);
                            File.Delete(file.Path);
                        }
                        else
                        {
                            files.Add(file);
                        }
                    }
                }

                Logger.Info("Removing sent files at start has been done");
            }
        }

        private void DeleteOldFiles()
        {
            var directories = _processorComponentContent.AppConfiguration.Directories.Where(w => w.Enabled)
                .Where(d => (d.RemoveOldAtStart?.ExpirationForUpdateDate ?? 0) > 0 &&
                            (d.RemoveOldAtStart?.FilterByUpdateDate ?? false)).ToList();
            if (directories.Any())
            {
                var validator = new FileExpirationValidator();
                Logger.Info("Removing expired files(by update date) at start");
                foreach (var watcherDirectory in directories)
                {
                    var list = GetListOfFiles(watcherDirectory);
                    foreach (var file in list)
                    {
                        if (validator.CheckIfExpiredUpdateTime(file, watcherDirectory.RemoveOldAtStart))
                        {
                            Logger.Trace("Removing file: {File}", file);
                            File.Delete(file);
                        }
                    }
                }
                Logger.Info("Removing expired files (by update date) at start has been done");
            }
        }

        /// <summary>
        /// Function finds files all files in directory (based on configured directory filters)
        /// </summary>
        /// <param name="directory"></param>
        /// <returns></returns>
        private static Dictionary<string, string> FindFiles(IWatcherDirectory directory)
        {
            var searchType = SearchOption.AllDirectories;
            if (!directory.IncludeSubdirectories)
            {
                searchType = SearchOption.TopDirectoryOnly;
            }

            // Directory.GetFiles returns each path once, so ToDictionary gets no duplicate keys.
            // It is used for lookup by path.
            return Directory.GetFiles(directory.Path, directory.Filter, searchType).ToDictionary(x => x);
        }

        private static List<string> GetListOfFiles(IWatcherDirectory directory)
        {
            var searchType = SearchOption.AllDirectories;
            if (!directory.IncludeSubdirectories)
            {
                searchType = SearchOption.TopDirectoryOnly;
            }
            return Directory.GetFiles(directory.Path, directory.Filter, searchType).ToList();
        }
#endregion
    }
}
