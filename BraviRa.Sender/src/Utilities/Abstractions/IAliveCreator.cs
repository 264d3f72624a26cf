using System.Xml.Linq;

namespace BraviRa.Sender.Utilities.Abstractions
{
    /// <summary>
    /// Alive creator interface
    /// </summary>
    public interface IAliveCreator
    {
        /// <summary>
        /// Creator a XML element with alive information.
        /// </summary>
        /// <returns>An XML element</returns>
        XElement GetAliveMessage();
    }
}
