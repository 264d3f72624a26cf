using BraviRa.Objects.Models.Configurations.Interfaces;

namespace BraviRa.Objects.Models.Configurations
{
    /// <summary>
    /// What RemoveOldAtStart removes at start: files not written for ExpirationForUpdateDate hours,
    /// and sent files stored longer than ExpirationForSentDate hours.
    /// </summary>
    public class ExpirationFiles : IExpirationFiles
    {
        public bool FilterByUpdateDate { get; set; }

        public int ExpirationForUpdateDate { get; set; }

        public bool FilterBySentDate { get; set; }

        public int ExpirationForSentDate { get; set; }
    }
}
