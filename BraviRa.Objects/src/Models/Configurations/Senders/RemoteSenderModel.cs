using BraviRa.Objects.Enums;
using BraviRa.Objects.Models.Configurations.Interfaces;
using Newtonsoft.Json;

namespace BraviRa.Objects.Models.Configurations.Senders
{
    /// <summary>
    /// A TCP or UDP destination. Host wins over Ip when both are set.
    /// </summary>
    public class RemoteSenderModel : ISenderModel
    {
        public string Name { get; set; }

        public SenderType SenderType { get; set; }

        public bool Enabled { get; set; }

        public string Host { get; set; }

        public string Ip { get; set; }

        public int Port { get; set; }

        /// <summary>
        /// In KB.
        /// </summary>
        public int PacketSize { get; set; }

        public bool PartOutData { get; set; }

        public bool PackData { get; set; }

        /// <summary>
        /// Milliseconds between two parts.
        /// </summary>
        public int DelayTime { get; set; }

        public string Encoding { get; set; } = "utf-8";

        [JsonIgnore]
        public bool IpValidationResult { get; set; }
    }
}
