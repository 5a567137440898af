/*
 * Contract for a file that can be moved into an archive directory, returning success and an error
 * message.
 */
using System.IO;

namespace DataModel
{
    public interface IArchivableFile
    {
        bool Archived { get; }
        bool MoveFileToArchiveFolder(DirectoryInfo archiveDirectory, out string errorMessage);
    }
}
