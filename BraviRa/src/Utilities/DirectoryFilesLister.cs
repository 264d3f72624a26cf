/*
 * Lists the files in the directories named in configuration, which is read once when the lister is
 * constructed.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using BraviRa.Objects.Models.Configurations;
using BraviRa.Sender.Utilities.Abstractions;

namespace BraviRa.Utilities;

public class DirectoryFilesLister : IDirectoryFilesLister
{
    private readonly Dictionary<string, bool> _configuredDirectories;

    public DirectoryFilesLister()
    {
        var config = AppConfiguration.Load();

        // Duplicate paths keep the first entry's subdirectory flag, so ToDictionary never sees a
        // repeated key.
        _configuredDirectories = config.Directories
            .GroupBy(d => d.Path)
            .Select(g => g.First())
            .ToDictionary(d => d.Path, directory => directory.IncludeSubdirectories);
    }

    public IEnumerable<FileInfo> GetFilesInDirectories()
    {
        // Existence is rechecked on every call, so a missing directory is skipped instead of
        // causing GetFiles to throw.
        var directories = _configuredDirectories
            .Where(pair => Directory.Exists(pair.Key))
            .ToDictionary(pair => new DirectoryInfo(pair.Key), pair => pair.Value);

        return directories.SelectMany(directoryInfo => directoryInfo.Key.GetFiles("*.*", directoryInfo.Value ? SearchOption.AllDirectories : SearchOption.TopDirectoryOnly));
    }
}
