using BraviRa.Objects.Enums;
using BraviRa.Objects.Models.Configurations.Interfaces;

namespace BraviRa.Objects.Models.Configurations.Senders
{
    /// <summary>
    /// A SQL Server stored procedure that takes @data and @ipAddress.
    /// </summary>
    public class DatabaseSenderModel : ISenderModel
    {
        public string Name { get; set; }

        public SenderType SenderType => SenderType.Database;

        public bool Enabled { get; set; }

        public string ServerName { get; set; }

        public string ConnectionString { get; set; }

        public string ProcedureName { get; set; }
    }
}
