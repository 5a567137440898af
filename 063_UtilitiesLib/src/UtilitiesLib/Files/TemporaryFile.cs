/*
 * Reserves a unique path in the temp folder and deletes any file there when disposed or finalized.
 * The file itself is not created here.
 */
using System;
using System.IO;
using UtilitiesLib.Logs;

namespace UtilitiesLib.Files
{
    public class TemporaryFile : IDisposable
    {
        private bool disposedValue;

        public string TempFilePath { get; private set; }

        public TemporaryFile(string extension)
        {
            // The extension is appended as given, so pass it with its dot: ".tmp" gives
            // "<guid>.tmp".
            TempFilePath = Path.Combine(Path.GetTempPath(), string.Format("{0}{1}", Guid.NewGuid(), extension));
        }

        /// <summary>
        /// A missing file counts as deleted. Failures are logged and return false instead of
        /// throwing.
        /// </summary>
        public bool TryDelete()
        {
            if (string.IsNullOrWhiteSpace(TempFilePath) || !File.Exists(TempFilePath))
            {
                return true;
            }

            try
            {
                File.Delete(TempFilePath);
                return !File.Exists(TempFilePath);
            }
            catch (Exception ex)
            {
                ExceptionLogger.ReportAndLogException(ex);
                return false;
            }
        }

        protected virtual void Dispose(bool disposing)
        {
            // disposedValue limits deletion to one attempt, whether it comes from Dispose or the
            // finalizer.
            if (!disposedValue)
            {
                TryDelete();
                disposedValue = true;
            }
        }

        ~TemporaryFile()
        {
            Dispose(disposing: false);
        }

        public void Dispose()
        {
            Dispose(disposing: true);
            GC.SuppressFinalize(this);
        }
    }
}
