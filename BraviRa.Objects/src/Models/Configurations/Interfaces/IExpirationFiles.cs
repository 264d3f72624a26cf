/*
 * Declares two switchable date filters, update date and sent date, each paired with an integer
 * expiration.
 */
namespace BraviRa.Objects.Models.Configurations.Interfaces
{
    public interface IExpirationFiles
    {
        bool FilterByUpdateDate { get;set; }
        int ExpirationForUpdateDate { get;set; }
        bool FilterBySentDate { get;set; }
        int ExpirationForSentDate { get; set; }
    }
}
