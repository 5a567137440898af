using System;
using System.IO;

namespace UtilitiesLib
{
    /// <summary>
    /// Creates a uniquely named folder under the system temp path; Dispose deletes it together with
    /// everything inside.
    /// </summary>
    public sealed class TemporaryDirectory : IDisposable
    {
        public string DirectoryPath
        {
            get
            {
                return m_Directory.FullName;
            }
        }

        public TemporaryDirectory()
        {
            // Get temporary directory
            string temporaryDirectory = Path.GetTempPath();
            DirectoryInfo directory;

            // Create random folder (repeat incase it already exists)
            do
            {
                // GetRandomFileName gives a random 8.3 style name; the loop retries until no
                // folder of that name already exists.
                directory = new DirectoryInfo(Path.Combine(temporaryDirectory, Path.GetRandomFileName()));
            }
            while (directory.Exists);
            directory.Create();

            // Save directory path
            m_Directory = directory;
        }

        public void Dispose()
        {
            // Remove the temp directory and sub directories
            m_Directory.Delete(true);
        }

        private readonly DirectoryInfo m_Directory;
    }
}
