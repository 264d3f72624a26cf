/*
 * Database and Serial models fix their own value, while RemoteSenderModel carries Tcp or Udp.
 */
namespace BraviRa.Objects.Enums;

public enum SenderType
{
    Tcp,
    Udp,
    Serial,
    Database
}
