/*
 * Decides whether a file has outlived a configured number of hours, counting either from a
 * completed StorageFile's Timestamp or from a path's last write time on disk, and returns true
 * only once the current local time is strictly past that point.
 */
using BraviRa.Objects.Enums;
using BraviRa.Objects.Models.Configurations;
using BraviRa.Objects.Models.Entities;
using BraviRa.Validators.Interfaces;
using System;
using System.IO;

namespace BraviRa.Validators
{
    public class FileExpirationValidator : IFileExpirationValidator
    {
        /// <summary>
        /// Files whose status is not Completed are never expired here. Example: Timestamp 10:00
        /// with ExpirationForSentDate 24 expires after 10:00 the next day.
        /// </summary>
        public bool CheckIfExpiredSentTime(StorageFile sFile)
        {
            if (sFile.Status == FileStatus.Completed)
            {
                var currentDateTime = DateTime.Now;

                DateTime? expirationDate = sFile?.Timestamp.AddHours(sFile.RemoveOldAtStart.ExpirationForSentDate);
                if (expirationDate == null)
                    return false;

                return currentDateTime > expirationDate;
            }

            return false;
        }

        /// <summary>
        /// Same check, but the hour count comes from the passed config instead of the file's own
        /// RemoveOldAtStart settings.
        /// </summary>
        public bool CheckIfExpiredSentTime(StorageFile sFile, ExpirationFiles config)
        {
            if (sFile.Status == FileStatus.Completed)
            {
                var currentDateTime = DateTime.Now;

                DateTime? expirationDate = sFile?.Timestamp.AddHours(config.ExpirationForSentDate);
                if (expirationDate == null)
                    return false;

                return currentDateTime > expirationDate;
            }

            return false;
        }

        public bool CheckIfExpiredUpdateTime(string path, ExpirationFiles config)
        {
            // For a path that does not exist, FileInfo reports a LastWriteTime in 1601, so such a
            // path normally counts as expired.
            var fileInfo = new FileInfo(path);

            var expirationDate = fileInfo.LastWriteTime.AddHours(config.ExpirationForUpdateDate);

            return DateTime.Now > expirationDate;
        }
    }
}
