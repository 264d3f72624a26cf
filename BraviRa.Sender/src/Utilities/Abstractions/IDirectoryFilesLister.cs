using System.Collections.Generic;
using System.IO;

namespace BraviRa.Sender.Utilities.Abstractions
{
    /// <summary>
    /// Lists the files of the watched directories, for the alive message.
    /// </summary>
    public interface IDirectoryFilesLister
    {
        IEnumerable<FileInfo> GetFilesInDirectories();
    }
}
