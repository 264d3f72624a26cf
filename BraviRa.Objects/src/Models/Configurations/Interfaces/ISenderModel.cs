using BraviRa.Objects.Enums;

namespace BraviRa.Objects.Models.Configurations.Interfaces
{
    /// <summary>
    /// What every configured sender has; SenderType picks the sender class that serves it.
    /// </summary>
    public interface ISenderModel
    {
        string Name { get; }

        SenderType SenderType { get; }

        bool Enabled { get; }
    }
}
