/*
 * Drives a dialog that packs support data into a zip file at a given path: recent log files, the
 * Application and System event logs exported to a temporary folder, and a system information file.
 * CollectSupportDataFile runs the whole job on the calling thread and reports back through
 * ProgressValue and the OnRequestClose event. The cancel command trips a token that the job checks
 * between steps. On success Explorer opens with the zip selected; otherwise the partial zip and
 * the temporary files are removed.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Reactive.Disposables;
using System.Runtime.CompilerServices;
using System.Threading;
using InTouch.Bootstrap.Commands;
using InTouch.Bootstrap.Services.Translations;
using InTouch.Bootstrap.SupportData;
using InTouch.Conventions;
using Velnonor.Logging;

namespace InTouch.Bootstrap.Components.Wizard.Pages
{
    public class CollectSupportFilesViewModel : INotifyPropertyChanged, IDisposable
    {
        private readonly string _filePath;
        private readonly ITranslationService _translationService;
        
        private double _progressValue;
        private bool _disposed;

        private readonly CompositeDisposable _properties = new();
        /// <summary>
        /// Shared between the cancel command and the running job.
        /// </summary>
        private CancellationTokenSource _cancellationTokenSource = new();

        public event EventHandler? OnRequestClose;
        
        public bool IsPromptCancelled { get; }

        public Translation CollectSupportFilesLabel { get; set; }

        public Translation CollectSupportFilesCancel { get; set; }

        public Translation CollectSupportFilesWait { get; set; }

        public bool CanCancel { get; set; }
        public ActionCommand CancelGenerateSupportDataCommand { get; }

        public double ProgressValue
        {
            get => _progressValue;
            private set
            {
                // Out-of-range values are clamped, so 150 becomes 100 and -5 becomes 0. An
                // unchanged value raises no notification.
                var clampedValue = Math.Clamp(value, 0, 100);
                if (clampedValue == _progressValue)
                {
                    return;
                }

                _progressValue = clampedValue;
                OnPropertyChanged(nameof(ProgressValue));
            }
        }

        public CollectSupportFilesViewModel(string filePath, ITranslationService translationService)
        {
            _filePath = filePath;
            _translationService = translationService;
            // This label's resource key is the property name itself, unlike the two keys below.
            CollectSupportFilesLabel = _translationService.GetResource(nameof(CollectSupportFilesLabel));
            CollectSupportFilesCancel = _translationService.GetResource("CollectSupportFiles_Cancel");
            CollectSupportFilesWait = _translationService.GetResource("CollectSupportFiles_Wait");
            CancelGenerateSupportDataCommand = new ActionCommand(OnCancelCollectSupportDataCommandExecuted);

            CanCancel = true;
        }

        private void OnCancelCollectSupportDataCommandExecuted()
        {
            // The job only sees cancellation at its checkpoints, so a running export step finishes
            // first. The window close is requested at once.
            _cancellationTokenSource?.Cancel();
            CanCancel = false;
            TryCloseWindow();
        }

        internal void CollectSupportDataFile()
        {
            var result = TryToGenerateSupportDataFile(_filePath, _cancellationTokenSource.Token);
            // Only a completed run sets progress to 100 and reveals the file. Faulted and canceled
            // runs just fall through, and every path requests the window close at the end.
            switch (result?.OperationStatus)
            {
                case SessionOperationResult.OperationStatusResult.Completed:
                {
                    ProgressValue = 100;
                    TriggerOpenFileExplorer(result.GeneratedReportFilePath);
                }
                    break;
                case SessionOperationResult.OperationStatusResult.Faulted:
                case SessionOperationResult.OperationStatusResult.Canceled:
                default:
                    break;
            }
            
            TryCloseWindow();
        }

        private SessionOperationResult? TryToGenerateSupportDataFile(string supportDataFilePath, CancellationToken token)
        {
            // The result starts as Canceled, so each early return reports cancellation and cleanup
            // treats the zip as incomplete.
            var result = new SessionOperationResult(SessionOperationResult.OperationStatusResult.Canceled, string.Empty);
            // Log files created on or after midnight fifteen days before today are included, and
            // the same cutoff is passed to the event log exports.
            var logStartDate = DateTime.Today.AddDays(-15);
            // A random folder under the temp path holds both exported event logs, so the loop
            // below can add everything in it.
            var evtPath = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            var eventLogApplicationFilePath = Path.Combine(evtPath, "EventLogs-Application.evtx");
            var eventLogSystemFilePath = Path.Combine(evtPath, "EventLogs-System.evtx");
            Directory.CreateDirectory(evtPath);

            var msInfoPath = Path.GetTempFileName();

            // Deletes the zip unless the result is Completed, then removes the temp folder and
            // file. Any failure here is swallowed, so cleanup cannot replace the run's outcome.
            var cleanup = () =>
            {
                try
                {
                    if (result.OperationStatus != SessionOperationResult.OperationStatusResult.Completed)
                    {
                        File.Delete(supportDataFilePath);
                    }
                    Directory.Delete(evtPath, true);
                    File.Delete(msInfoPath);
                }
                catch
                {
                }
            };
            
            try
            {
                // The ZipArchive owns the file stream, so disposing the archive also closes the
                // file.
                using (var reportFileZipStream = File.Create(supportDataFilePath))
                using (var archive = new ZipArchive(reportFileZipStream, ZipArchiveMode.Create))
                {
                    if (token.IsCancellationRequested)
                    {
                        // Disposing early releases the file handle so cleanup can delete the
                        // partial zip; the using blocks dispose again on exit.
                        archive.Dispose();
                        cleanup();
                        return result;
                    }
                    foreach (var logFile in InTouchEnvironment.SupportDataLogsFolder.EnumerateFiles("*.*", SearchOption.AllDirectories).Where(file => file.CreationTime >= logStartDate))
                    {
                        if (token.IsCancellationRequested)
                        {
                            archive.Dispose();
                            cleanup();
                            return result;
                        }
                        WindowsSupportData.AddLogFileToZip(archive, logFile);
                    }

                    if (token.IsCancellationRequested)
                    {
                        archive.Dispose();
                        cleanup();
                        return result;
                    }
                    // Both exports write into evtPath before the folder's files are copied into
                    // the zip under EventLogs.
                    WindowsSupportData.GenerateEvtxEventLogFile("Application", logStartDate, eventLogApplicationFilePath);
                    WindowsSupportData.GenerateEvtxEventLogFile("System", logStartDate, eventLogSystemFilePath);

                    foreach (var eventFile in Directory.GetFiles(evtPath))
                    {
                        archive.CreateEntryFromFile(eventFile, $"EventLogs\\{Path.GetFileName(eventFile)}");
                    }
                    
                    if (token.IsCancellationRequested)
                    {
                        archive.Dispose();
                        cleanup();
                        return result;
                    }
                    // The system information entry is added only when generation reports success,
                    // and a failure here does not fail the run.
                    if (WindowsSupportData.GenerateMsInfoFile(msInfoPath))
                    {
                        archive.CreateEntryFromFile(msInfoPath, @"MsInfo\MsInfo.nfo");
                    }
                }
                
                // Completed is set only after the using blocks, once the archive is disposed and
                // its directory written, so cleanup keeps the file.
                result = new SessionOperationResult(SessionOperationResult.OperationStatusResult.Completed, supportDataFilePath);
                cleanup();
            }
            catch (Exception ex)
            {
                // The using blocks have already closed the file, and result is not Completed, so
                // cleanup deletes the partial zip.
                cleanup();
                Log.For(this).Error(ex);
                return new SessionOperationResult(SessionOperationResult.OperationStatusResult.Faulted, string.Empty);
            }

            return result;
        }

        private void TriggerOpenFileExplorer(string supportDataFilePath)
        {
            if (File.Exists(supportDataFilePath))
            {
                // /select opens Explorer at the folder with the zip highlighted, and the quotes
                // keep paths with spaces intact.
                Process.Start("explorer.exe", $"/select,\"{supportDataFilePath}\"");
            }
        }

        private void TryCloseWindow()
        {
            // Closing is left to subscribers; with none attached, nothing happens.
            OnRequestClose?.Invoke(this, EventArgs.Empty);
        }

        public void Dispose()
        {
            if (_disposed)
            {
                return;
            }

            // Nulling the source turns later cancel requests into no-ops through the ?. in the
            // cancel handler.
            _cancellationTokenSource?.Dispose();
            _cancellationTokenSource = null;
            _properties?.Dispose();

            _disposed = true;
        }
        
        public event PropertyChangedEventHandler? PropertyChanged;

        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null!)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
