/*
 * Builds an XML heartbeat message describing the service and the files currently in its watched
 * directories. The version is read once, at construction. Each GetAliveMessage call stamps the
 * current UTC time and lists files fresh from the directory lister.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using BraviRa.Sender.Utilities.Abstractions;

namespace BraviRa.Utilities;

[ExcludeFromCodeCoverage]
internal class AliveCreator : IAliveCreator
{
    private readonly IDirectoryFilesLister _lister;
    private string? _serviceVersion;

    public AliveCreator(IDirectoryFilesLister lister)
    {
        _lister = lister;
        GetServiceVersion();
    }

    public XElement GetAliveMessage()
    {
        var aliveMessageXml = new XElement(XName.Get("AliveMessage"),
            new XAttribute(XName.Get("UtcTime"), DateTime.UtcNow),
            new XAttribute(XName.Get("Version"), _serviceVersion!),
            new XAttribute(XName.Get("ServiceName"), "BraviRa"));

        AttachWatcherFiles(aliveMessageXml);

        return aliveMessageXml;
    }

    private void AttachWatcherFiles(XContainer xml)
    {
        var localFiles = _lister.GetFilesInDirectories();

        // Files are grouped by the full path of their parent directory, giving one Directory
        // element per folder; when subdirectories are scanned, each subfolder gets its own
        // element.
        var globalGroup = localFiles.GroupBy(f => f.Directory?.FullName);

        foreach (var group in globalGroup)
        {
            var localDirs = new XElement(XName.Get("Directory"), new XAttribute(XName.Get("Path"), group.Key!));

            foreach (var file in group)
            {
                // Size is written as text; for example, a 2048-byte file gives Size "2048 bytes".
                localDirs.Add(
                    new XElement(XName.Get("File"),
                        new XAttribute(XName.Get("Name"), file.Name),
                        new XAttribute(XName.Get("Size"), file.Length + " bytes")));
            }

            xml.Add(localDirs);
        }
    }

    private void GetServiceVersion()
    {
        // Falls back to an empty string when the entry assembly or its version is unavailable, so
        // the Version attribute always gets a non-null value.
        _serviceVersion = Assembly.GetEntryAssembly()?.GetName().Version?.ToString() ?? "";
    }
}
