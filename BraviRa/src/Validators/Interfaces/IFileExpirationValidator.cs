/*
 * Bool expiration checks: a StorageFile's sent time, optionally against an ExpirationFiles config,
 * and a path's update time against such a config.
 */
using BraviRa.Objects.Models.Entities;

namespace BraviRa.Validators.Interfaces
{
    public interface IFileExpirationValidator
    {
        bool CheckIfExpiredSentTime(StorageFile sFile);
        bool CheckIfExpiredSentTime(StorageFile sFile, BraviRa.Objects.Models.Configurations.ExpirationFiles config);
        bool CheckIfExpiredUpdateTime(string path, BraviRa.Objects.Models.Configurations.ExpirationFiles config);
    }
}
