using System;
using System.Xml.Linq;
using BraviRa.Sender.Utilities.Abstractions;

namespace BraviRa.Sender.Utilities
{
    /// <summary>
    /// Alive message creator class. This method creates an XML element with alive information. It contains the current time, the service name and the service version.
    /// </summary>
    internal class AliveCreator : IAliveCreator
    {
        private string _serviceVersion;

        public AliveCreator()
        {
            // The version is read once here, and every message reuses it.
            GetServiceVersion();
        }

        /// <summary>
        /// Create an XML element with alive information. It contains the current time, the service name and the service version.
        /// </summary>
        /// <returns>An XML element</returns>
        public XElement GetAliveMessage()
        {
            // The empty string content makes the element serialize with an open and a close tag
            // instead of self-closing. DateTime.UtcNow is written in XML round-trip format with a
            // trailing Z.
            return new XElement("Alive", "",
                new XAttribute("ServiceName", "BraviRa"),
                new XAttribute("ServiceVersion",_serviceVersion),
                new XAttribute("CurrentTimeUTC",DateTime.UtcNow)
                );
        }

        /// <summary>
        /// Get the service version from assembly.
        /// </summary>
        private void GetServiceVersion()
        {
            // GetEntryAssembly returns null when there is no managed entry point, so the version
            // falls back to an empty string.
            _serviceVersion = System.Reflection.Assembly.GetEntryAssembly()?.GetName().Version.ToString() ?? "";
        }
    }
}
