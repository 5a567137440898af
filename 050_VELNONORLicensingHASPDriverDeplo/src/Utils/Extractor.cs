/*
 * Copies resources embedded in this assembly to disk and deletes files with retries, logging
 * problems through FileLogger instead of throwing them.
 */
using System.Reflection;
using System.Threading;
using System;
using System.IO;

namespace Velnonor.Licensing.HASPDriverDeploy.Utils
{
    internal class Extractor
    {
        /// <summary>
        /// Returns 0 on success and -1 on any failure. The target is deleted first, then the whole
        /// resource is read into one buffer sized to the stream length and written out. A resource
        /// name that is not embedded yields a null stream, so the Length access throws and the call
        /// returns -1.
        /// </summary>
        public static int ExtractResource(string resourceName, string filePath)
        {
            try
            {
                DeleteFile(filePath);
                using (var destination = GetManifestResourceStream(resourceName))
                {
                    var bytes = new byte[(int)destination.Length];
                    destination.Read(bytes, 0, bytes.Length);
                    File.WriteAllBytes(filePath, bytes);
                }

                return 0;
            }
            catch (Exception ex)
            {
                FileLogger.WriteError($"Unable to extract {resourceName} to folder {filePath}. {ex.GetType().Name} {ex.Message}");
                return -1;
            }
        }

        public static string[] GetManifestResourceNames()
        {
            return Assembly.GetAssembly(typeof(Extractor)).GetManifestResourceNames();
        }

        public static void DeleteFile(string filePath)
        {
            // Allows up to three failed deletes, each followed by a five-second wait, so a locked
            // file can hold the caller about 15 seconds. After that the method returns without
            // throwing, even if the file is still there.
            var deleteAttempts = 0;
            try
            {
                while (File.Exists(filePath) && deleteAttempts < 3)
                {
                    try
                    {
                        File.Delete(filePath);
                    }
                    catch (Exception ex)
                    {
                        FileLogger.WriteError($"Unable to delete files (attempt {deleteAttempts + 1}/{3}. {ex.GetType().Name} {ex.Message}");
                        Thread.Sleep(5000);
                        deleteAttempts++;
                    }
                }
            }
            catch (Exception ex)
            {
                FileLogger.WriteError($"Unable to access files. {ex.GetType().Name} {ex.Message}");
            }
        }

        private static Stream GetManifestResourceStream(string resourceName)
        {
            return Assembly.GetAssembly(typeof(Extractor)).GetManifestResourceStream(resourceName);
        }
    }
}
