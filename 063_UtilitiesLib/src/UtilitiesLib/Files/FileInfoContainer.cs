/*
 * Wraps a FileInfo and forwards each property and method to it, including the name without
 * extension from extension methods on FileInfo. Every property reads the wrapped object when it is
 * called, so each value follows whatever state that FileInfo holds. No member adds checks or state
 * of its own. ToFileInfo hands back the wrapped instance for code that needs the framework type.
 */
using System;
using System.IO;
using System.Runtime.Serialization;
using System.Security.AccessControl;
using System.Security.Principal;
using Utilities.Extensions;

namespace UtilitiesLib.Files
{
    public class FileInfoContainer
    {
        private FileInfo file;

        /// <summary>
        /// FileInfo caches attributes, times, length and existence after it first reads them. These
        /// properties can therefore report stale values until Refresh is called.
        /// </summary>
        public FileAttributes Attributes => file.Attributes;

        public DateTime CreationTime => file.CreationTime;

        public DateTime CreationTimeUtc => file.CreationTimeUtc;

        public DirectoryInfo Directory => file.Directory;

        public string DirectoryName => file.DirectoryName;

        public bool Exists => file.Exists;

        public string Extension => file.Extension;

        public string FullName => file.FullName;

        public string FileNameWithoutExtension => file.GetFileNameWithoutExtension();

        public bool IsReadOnly => file.IsReadOnly;

        public DateTime LastAccessTime => file.LastAccessTime;

        public DateTime LastAccessTimeUtc => file.LastAccessTimeUtc;

        public DateTime LastWriteTime => file.LastWriteTime;

        public DateTime LastWriteTimeUtc => file.LastWriteTimeUtc;

        public long Length => file.Length;

        public string Name => file.Name;

        /// <summary>
        /// The given instance is stored, not copied, so calls through this wrapper and through the
        /// original FileInfo act on the same object.
        /// </summary>
        public FileInfoContainer(FileInfo file)
        {
            this.file = file;
        }

        public StreamWriter AppendText() => file.AppendText();

        public FileInfo CopyTo(string destFileName) => file.CopyTo(destFileName);

        public FileStream Create() => file.Create();

        public StreamWriter CreateText() => file.CreateText();

        public void Decrypt() => file.Decrypt();

        public void Delete() => file.Delete();

        public void DetailedCompare(FileInfo other) => file.DetailedCompare(other);

        public void DetailedEquals(FileInfo other) => file.DetailedEquals(other);

        public void Encrypt() => file.Encrypt();

        public FileSecurity GetAccessControl() => file.GetAccessControl();

        public FileSecurity GetAccessControl(AccessControlSections includeSections)
            => file.GetAccessControl(includeSections);

        public string GetFileNameWithoutExtension() => file.GetFileNameWithoutExtension();

        public object GetLifetimeService() => file.GetLifetimeService();

        public void GetObjectData(SerializationInfo info, StreamingContext context)
            => file.GetObjectData(info, context);

        public object InitializeLifetimeService() => file.InitializeLifetimeService();

        /// <summary>
        /// FileInfo.MoveTo also points the wrapped instance at the new location, so later calls
        /// here refer to the moved file.
        /// </summary>
        public void MoveTo(string destFileName) => file.MoveTo(destFileName);

        public FileStream Open(FileMode mode) => file.Open(mode);

        public FileStream Open(FileMode mode, FileAccess access) => file.Open(mode, access);

        public FileStream Open(FileMode mode, FileAccess access, FileShare share) => file.Open(mode, access, share);

        public FileStream OpenRead() => file.OpenRead();

        public StreamReader OpenText() => file.OpenText();

        public FileStream OpenWrite() => file.OpenWrite();

        /// <summary>
        /// Reloads the cached file state that the forwarding properties above read.
        /// </summary>
        public void Refresh() => file.Refresh();

        public void Replace(string destinationFileName, string destinationBackupFileName)
            => file.Replace(destinationFileName, destinationBackupFileName);

        public void SetAccessControl(FileSecurity fileSecurity) => file.SetAccessControl(fileSecurity);

        public override string ToString() => file.ToString();

        /// <summary>
        /// Returns the wrapped object itself, so changes made through it, such as Refresh or
        /// MoveTo, show through this wrapper too.
        /// </summary>
        public FileInfo ToFileInfo() => file;
    }
}
