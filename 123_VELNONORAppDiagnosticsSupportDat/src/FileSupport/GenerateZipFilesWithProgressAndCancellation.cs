/*
 * Builds a zip archive from lists of files and folders, reporting progress on a 0 to 100 scale and
 * honouring a cancellation token. GenerateZip reports 0, deletes any old archive, and then records
 * the byte length of every existing input file, including each file under an existing folder.
 * CompressFiles adds the inputs to a DotNetZip ZipFile and saves it. The library's add and save
 * events drive progress, and each entry's share of a band comes from the recorded lengths. The
 * per-run state in _filesLength, _totalFileSize and _currentProgress is set only in the
 * constructor.
 */
using VELNONOR.AppDiagnostics.SupportData.Infrastructure;
using VELNONOR.AppDiagnostics.SupportData.Infrastructure.Helper;
using VELNONOR.Utils.ExtensionMethods;
using Velnonor.Logging;
using Ionic.Zip;
using Ionic.Zlib;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;

namespace VELNONOR.AppDiagnostics.SupportData.Files.FileSupport
{
    internal class GenerateZipFilesWithProgressAndCancellation
    {
        private readonly string _zipPath;
        /// <summary>
        /// Second element is the directory inside the archive; null or empty lets AddFile use its
        /// default placement.
        /// </summary>
        private readonly IEnumerable<(string filePath, string relativePathInZip)> _filesToAdd;
        private readonly IEnumerable<(string folderPath, string relativePathInZip)> _foldersToAdd;
        private readonly CancellationToken _token;
        private readonly IProgress<double> _progressReport;
        /// <summary>
        /// Keyed by bare file name (FileInfo.Name), mapped to byte length; when two files share a
        /// name, only the first length is kept.
        /// </summary>
        private readonly IDictionary<string, double> _filesLength;
        /// <summary>
        /// Sum of lengths of every existing file found during validation, including files whose
        /// name was already recorded; it is the denominator in CurrentProgressForFile.
        /// </summary>
        private double _totalFileSize;
        /// <summary>
        /// Last reported value; entry events add their share onto it.
        /// </summary>
        private double _currentProgress;

        /// <summary>
        /// Bands: adding entries runs from 5 to 14.99 and writing entries from 15 to 85. Fixed
        /// marks follow at 90 after the temp archive is written, 94 after it is renamed and 94.99
        /// when saving completes. The 100 comes from GenerateZip's finally block.
        /// </summary>
        private const double StartAddOperation = 5.0;
        private const double EndAddOperation = 14.99;
        private const double StartSaveOperation = 15.0;
        private const double EndSaveWriteFilesOperation = 85.0;
        private const double EndSaveTempArchiveOperation = 90.0;
        private const double EndSaveRenameTempArchiveOperation = 94.0;
        private const double EndSaveOperation = 94.99;

        public GenerateZipFilesWithProgressAndCancellation(string zipPath, 
            IEnumerable<(string filePath, string relativePathInZip)> filesToAdd,
            IEnumerable<(string folderPath, string relativePathInZip)> foldersToAdd,
            CancellationToken token, IProgress<double> progressReport = null)
        {
            // Only zipPath is checked; null file or folder lists are treated as empty later on.
            ArgumentGuardExtension.ArgumentNotNullOrEmptyString(zipPath, nameof(zipPath));

            _zipPath = zipPath;
            _filesToAdd = filesToAdd;
            _foldersToAdd = foldersToAdd;
            _token = token;
            _progressReport = progressReport;
            _filesLength = new Dictionary<string, double>();
            _totalFileSize = 0;
            _currentProgress = 0;
        }

        /// <summary>
        /// Returns a readable stream over the saved archive, or Stream.Null when no existing input
        /// file was found or an exception was thrown.
        /// </summary>
        public Stream GenerateZip()
        {
            var progressReported = false;

            try
            {
                ReportProgress(0);

                // Removing the old archive makes the new ZipFile start empty instead of reading a
                // previous archive at this path.
                IoHelper.DeleteFile(_zipPath);

                // Lengths must be recorded before compression, because the progress handlers
                // divide by _totalFileSize.
                PrepareForFileCompression();

                return CompressFiles();
            }
            catch (Exception ex)
            {
                // Marking progress as reported stops the finally block from sending 100, so a
                // failed run ends at the last value reported.
                progressReported = true;
                Log.For(this).Error(ex);

                return Stream.Null;
            }
            finally
            {
                if (!progressReported)
                {
                    ReportProgress(100);
                }
            }
        }

        private void PrepareForFileCompression()
        {
            ValidateFilesToAdd();
            ValidateFoldersToAdd();
        }

        private void ValidateFilesToAdd()
        {
            if (_filesToAdd != null && _filesToAdd.Any())
            {
                foreach (var tuple in _filesToAdd)
                {
                    var filePath = tuple.Item1;

                    ValidateFile(filePath);
                }
            }
        }

        private void ValidateFoldersToAdd()
        {
            if (_foldersToAdd != null && _foldersToAdd.Any())
            {
                foreach (var tuple in _foldersToAdd)
                {
                    var folderPath = tuple.Item1;

                    ValidateFolder(folderPath);
                }
            }
        }

        /// <summary>
        /// Every file at any depth under the folder is measured, so folder contents count toward
        /// the total size.
        /// </summary>
        private void ValidateFolder(string folderPath)
        {
            if (IoHelper.FolderExists(folderPath))
            {
                var filePaths = Directory.GetFiles(folderPath, "*", SearchOption.AllDirectories);

                if (filePaths.Length > 0)
                {
                    filePaths.ForEach(ValidateFile);
                }
            }
        }

        /// <summary>
        /// Paths that do not exist are skipped and add nothing to the total.
        /// </summary>
        private void ValidateFile(string filePath)
        {
            if (IoHelper.FileExists(filePath))
            {
                var fileInfo = new FileInfo(filePath);
                var fileName = fileInfo.Name;
                var fileLength = fileInfo.Length;

                AddFileLength(fileName, fileLength);
                _totalFileSize += fileLength;
            }
        }

        private void AddFileLength(string filePath, double fileLength)
        {
            if (!_filesLength.ContainsKey(filePath))
            {
                _filesLength.Add(filePath, fileLength);
            }
        }

        private Stream CompressFiles()
        {
            // Without a single recorded file, no archive is created.
            if (_filesLength.Count > 0)
            {
                using (var zip = new ZipFile(_zipPath))
                {
                    //Set event handler to monitor progress.
                    zip.AddProgress += OnFileAddProgress;
                    zip.SaveProgress += OnFileSaveProgress;

                    AddFilesToZipFile(zip);
                    AddFolderToZipFile(zip);

                    // Save raises the save events; a handler setting e.Cancel asks the library to
                    // stop.
                    zip.Save();
                    zip.AddProgress -= OnFileAddProgress;
                    zip.SaveProgress -= OnFileSaveProgress;
                }

                // The caller owns this stream, which keeps the archive file open until it is
                // disposed.
                return File.OpenRead(_zipPath);
            }

            return Stream.Null;
        }

        private void AddFilesToZipFile(ZipFile zipFile)
        {
            if (_filesToAdd != null && _filesToAdd.Any())
            {
                foreach (var tuple in _filesToAdd)
                {
                    var filePath = tuple.Item1;
                    var relativePathInZip = tuple.Item2;

                    if (IoHelper.FileExists(filePath))
                    {
                        if (!string.IsNullOrEmpty(relativePathInZip))
                        {
                            // relativePathInZip becomes the directory the entry is placed under
                            // inside the archive.
                            zipFile.AddFile(filePath, relativePathInZip);
                        }
                        else
                        {
                            zipFile.AddFile(filePath);
                        }
                    }
                }
            }
        }

        private void AddFolderToZipFile(ZipFile zipFile)
        {
            if (_foldersToAdd != null && _foldersToAdd.Any())
            {
                foreach (var tuple in _foldersToAdd)
                {
                    var folderPath = tuple.Item1;
                    var relativePathInZip = tuple.Item2;

                    if (IoHelper.FolderExists(folderPath))
                    {
                        if (!string.IsNullOrEmpty(relativePathInZip))
                        {
                            zipFile.AddDirectory(folderPath, relativePathInZip);
                        }
                        else
                        {
                            zipFile.AddDirectory(folderPath);
                        }
                    }
                }
            }
        }

        private void OnFileAddProgress(object sender, AddProgressEventArgs e)
        {
            // Cancellation is checked on every event, so an add can stop between entries.
            if (IsCancellationRequested)
            {
                e.Cancel = true;

                return;
            }

            // Start and completion set fixed marks, and each added entry adds its size share of
            // the 5 to 14.99 band.
            if (e.EventType == ZipProgressEventType.Adding_Started)
            {
                ReportProgress(StartAddOperation);
            }
            else if (e.EventType == ZipProgressEventType.Adding_Completed)
            {
                ReportProgress(EndAddOperation);
            }
            else if (e.EventType == ZipProgressEventType.Adding_AfterAddEntry)
            {
                var progress =
                    CurrentProgressForFile(e.CurrentEntry.FileName, StartAddOperation, EndAddOperation);

                IncreaseProgress(progress);

                ReportProgress(_currentProgress);
            }
        }

        private void OnFileSaveProgress(object sender, SaveProgressEventArgs e)
        {
            if (IsCancellationRequested)
            {
                e.Cancel = true;

                return;
            }

            if (e.EventType == ZipProgressEventType.Saving_Started)
            {
                ReportProgress(StartSaveOperation);
            }
            else if (e.EventType == ZipProgressEventType.Saving_Completed)
            {
                ReportProgress(EndSaveOperation);
            }
            else if (e.EventType == ZipProgressEventType.Saving_AfterSaveTempArchive)
            {
                ReportProgress(EndSaveTempArchiveOperation);
            }
            else if (e.EventType == ZipProgressEventType.Saving_AfterRenameTempArchive)
            {
                ReportProgress(EndSaveRenameTempArchiveOperation);
            }
            else if (e.EventType == ZipProgressEventType.Saving_AfterWriteEntry)
            {
                var progress =
                    CurrentProgressForFile(e.CurrentEntry.FileName, StartSaveOperation, EndSaveWriteFilesOperation);

                IncreaseProgress(progress);

                ReportProgress(_currentProgress);
            }
        }

        /// <summary>
        /// Returns the entry's slice of the band between minProgressValue and maxProgressValue,
        /// weighted by its share of the total size; an unknown entry gets 0.
        /// </summary>
        private double CurrentProgressForFile(string fileName, double minProgressValue, double maxProgressValue)
        {
            var currentFileProgress = 0.0;
            var fileWeight = 0.0;
            var progressUpdated = false;

            if (_filesLength.ContainsKey(fileName))
            {
                // Example: a 25 byte file out of 100 bytes in total has weight 25. In the save
                // band this gives (85 - 15) * 25 / 100 = 17.5, so progress moves from 15 to 32.5.
                fileWeight = _filesLength[fileName] * 100 / _totalFileSize;
                progressUpdated = true;
            }
            else
            {
                // An entry not found by name gets no share unless it carries the archive's own
                // file name, in which case it takes the whole band.
                var savedFileName = Path.GetFileName(_zipPath);

                if (fileName == savedFileName)
                {
                    fileWeight = 100.0;
                    progressUpdated = true;
                }
            }

            if (progressUpdated)
            {
                currentFileProgress = ((maxProgressValue - minProgressValue) * fileWeight) / 100;
            }

            return currentFileProgress;
        }

        /// <summary>
        /// Adds to the running value without reporting it; the caller reports next.
        /// </summary>
        private void IncreaseProgress(double value)
        {
            _currentProgress += value;
        }

        /// <summary>
        /// Overwrites the running value, so later entry shares build on this mark.
        /// </summary>
        private void ReportProgress(double progressValue)
        {
            _currentProgress = progressValue;
            ReportCurrentProgress();
        }

        private void ReportCurrentProgress()
        {
            _progressReport?.Report(_currentProgress);
        }

        private bool IsCancellationRequested =>
            (_token != CancellationToken.None && _token.CanBeCanceled && _token.IsCancellationRequested);
    }
}
