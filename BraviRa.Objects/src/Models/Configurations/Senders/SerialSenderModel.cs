/*
 * Settings of one serial-port destination, in System.IO.Ports types, with 9600 baud, 8 data bits
 * and one stop bit when the JSON omits them.
 */
using System.IO.Ports;
using BraviRa.Objects.Enums;
using BraviRa.Objects.Models.Configurations.Interfaces;

namespace BraviRa.Objects.Models.Configurations.Senders
{
    public class SerialSenderModel : ISenderModel
    {
        public string Name { get; set; }

        /// <summary>
        /// Getter only, so the value is written to JSON but never read back from it.
        /// </summary>
        public SenderType SenderType => SenderType.Serial;

        public bool Enabled { get; set; }

        public string PortName { get; set; }

        public int BaudRate { get; set; } = 9600;

        /// <summary>
        /// Parity and Handshake default to None, their zero value.
        /// </summary>
        public Parity Parity { get; set; }

        public int DataBits { get; set; } = 8;

        public StopBits StopBits { get; set; } = StopBits.One;

        public Handshake Handshake { get; set; }
    }
}
