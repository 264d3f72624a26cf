/*
 * Turns watched files into storage records and then into sending payloads. PrepareStorageFile
 * reads a file once, hashes its content and copies per-directory settings onto the record.
 * PrepareSenderArgs later marks the record as sending. It then supplies either the stored
 * incremental fragment or a fresh full read of the file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using BraviRa.Objects.Enums;
using BraviRa.Objects.Models.Configurations.Interfaces;
using BraviRa.Objects.Models.Entities;
using BraviRa.Objects.Models.EventAggregator;
using BraviRa.Utilities.Interfaces;
using static BraviRa.Objects.Models.Logger.Logger;

namespace BraviRa.Utilities;

public class MessageCreator : IMessageCreator
{
    private readonly IAppConfiguration _appConfiguration;
    private readonly IFileManager _fileManager;

    public MessageCreator(IAppConfiguration appConfiguration, IFileManager fileManager)
    {
        _appConfiguration = appConfiguration;
        _fileManager = fileManager;
    }

    public StorageFile? PrepareStorageFile(WatcherFile watcherFile, FileInfo fileInfo)
    {
        // Stays null when the file no longer exists, and the Success check below treats that as a
        // failed read.
        ReadFileResult? readFileResult = null;

        if (File.Exists(watcherFile.Path))
        {
            readFileResult = _fileManager.ReadFromFile(watcherFile);
        }

        if (readFileResult?.Success != true)
        {
            Trace("The StrageFile instance cannot be created because reading has failed");
            return null;
        }

        // LengthString holds the character count of the read text, not its byte size, or 0 when no
        // content came back; Hash is the MD5 of that same text.
        var storageFile = new StorageFile
        {
            Name = fileInfo.Name,
            Path = fileInfo.FullName,
            Status = FileStatus.New,
            LengthString = readFileResult.FileContent?.Length ?? 0,
            Hash = CalculateMd5Hash(readFileResult.FileContent!),
            Timestamp = DateTime.UtcNow,
            Destinations = new Dictionary<string, SendingStatus>(),
            LastRead = readFileResult
        };

        SetWatcherProperties(watcherFile, storageFile);

        if (_appConfiguration.IncrementalSending)
        {
            storageFile.LastRead = readFileResult;
        }

        return storageFile;
    }

    private void SetWatcherProperties(WatcherFile watcherFile, StorageFile storageFile)
    {
        // The first directory entry whose Name equals the watcher name is used; with no match, the
        // deletion settings keep their defaults.
        var watcher = _appConfiguration.Directories.FirstOrDefault(x => x.Name == watcherFile.WatcherName);

        if (watcher is not null)
        {
            storageFile.DeleteAfterDays = watcher.DeleteFilesAfterDays;
            storageFile.DeleteIfSent = watcher.DeleteSentFiles;
            storageFile.RemoveOldAtStart = watcher.RemoveOldAtStart;
        }
    }

    /// <summary>
    /// Hashes the UTF-8 bytes and writes each of the 16 hash bytes as two lowercase hex digits; for
    /// example, byte 0x0A becomes "0a", giving a 32-character string.
    /// </summary>
    public string CalculateMd5Hash(string input)
    {
        using var md5 = MD5.Create();
        var inputBytes = Encoding.UTF8.GetBytes(input);
        var hashBytes = md5.ComputeHash(inputBytes);

        var sb = new StringBuilder();
        foreach (var t in hashBytes)
        {
            sb.Append(t.ToString("x2"));
        }

        return sb.ToString();
    }

    public SenderArgs PrepareSenderArgs(StorageFile? storageFile)
    {
        var senderArgs = new SenderArgs();

        // An empty SenderArgs, with no StorageFile and no content, tells the caller that nothing
        // can be sent.
        if (storageFile is null || File.Exists(storageFile.Path) == false)
        {
            return senderArgs;
        }

        storageFile.SetFileStatus(FileStatus.Sending);
        string fileContent;

        // The stored fragment is used only when incremental sending is on and a fragment exists;
        // in every other case the whole file is read.
        if (_appConfiguration.IncrementalSending && !string.IsNullOrEmpty(storageFile.SenderArgsFragment))
        {
            fileContent = storageFile.SenderArgsFragment;
        }
        else
        {
            if (string.IsNullOrEmpty(storageFile.SenderArgsFragment))
            {
                Trace("SenderArgsFragment is empty. The entire file will be read");
            }

            // Five retries mean up to six reads with about 15 seconds of waiting in total; an
            // IOException that remains after them propagates to the caller, and the status stays
            // at Sending.
            var result = FileReader.Read(storageFile.Path, 5);

            if (result.Success)
            {
                fileContent = result.FileContent!;
            }
            else
            {
                storageFile.SetFileStatus(FileStatus.ReadingError);
                Trace("Failed to read the entire file");
                return senderArgs;
            }
        }

        senderArgs = new SenderArgs
        {
            StorageFile = storageFile,
            FileContent = fileContent
        };

        return senderArgs;
    }
}
