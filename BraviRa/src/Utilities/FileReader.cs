/*
 * Reads a whole text file and retries on I/O errors, waiting longer after each failed attempt.
 */
using System;
using System.IO;
using BraviRa.Objects.Models.Entities;
using Polly;
using static BraviRa.Objects.Models.Logger.Logger;

namespace BraviRa.Utilities;

public static class FileReader
{
    public static ReadFileResult Read(string path, int maxReadAttempts)
    {
        // With maxReadAttempts = 5 there are up to six attempts, with waits of 1, 2, 3, 4 and 5
        // seconds between them; if the last attempt fails, its IOException propagates.
        // FileNotFoundException derives from IOException, so a missing file is retried too.
        var retryPolicy = Policy
            .Handle<IOException>()
            .WaitAndRetry(
                maxReadAttempts,
                retryAttempt => TimeSpan.FromSeconds(retryAttempt),
                (ex, timeSpan, retryCount, context) => { Warn("Error when reading file - retry read (count: {RetryCount}, timeSpan: {TimeSpan})", retryCount, timeSpan); });

        return retryPolicy.Execute(() => ReadFile(path));
    }

    private static ReadFileResult ReadFile(string path)
    {
        var readFileResult = new ReadFileResult();

        // These sharing flags let the file be read while other processes still write to, rename or
        // delete it.
        using (var streamReader = new StreamReader(new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.Read | FileShare.Write | FileShare.Delete)))
        {
            readFileResult.FileContent = streamReader.ReadToEnd();
        }

        readFileResult.Success = true;

        return readFileResult;
    }
}
