/*
 * Builds a zip of support data while a modal progress dialog is shown. The zip holds files from
 * the support logs folder, exported Application and System event logs, and an MsInfo export; each
 * exported item is first written to a temporary location. The cancel command cancels the shared
 * token source, and TryToGenerateSupportDataFile checks that token between stages, deleting the
 * partial archive when it stops early or fails. On completion, progress is set to 100 and Explorer
 * opens with the archive selected. The dialog then closes with true unless cancel has already
 * closed it with false.
 */
using InTouch.App.Commands;
using InTouch.App.Flow.Translation.Streams;
using InTouch.App.Prompts;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Threading;
using System.Windows;
using System;
using InTouch.App.SupportData;
using InTouch.Conventions;
using Velnonor.Logging;

namespace InTouch.App.ViewModels;
internal class CollectSupportFilesViewModel : DialogViewModel
{
    public string CollectSupportFilesLabel{ get; set; }
    public string CollectSupportFilesCancel { get; set; }
    public string CollectSupportFilesWait { get; set; }

    /// <summary>
    /// Set to false by the cancel command; CollectSupportDataFile reads it to skip its own close.
    /// </summary>
    public bool CanCancel { get; set; }

    public ActionCommand CancelGenerateSupportDataCommand { get; }

    private CancellationTokenSource _cancellationTokenSource = new CancellationTokenSource();

    public double ProgressValue
    {
        get => _progressValue;
        private set
        {
            // Values are clamped to 0..100, and change notifications are raised only on a real
            // change: setting 120 stores 100, and setting 100 again raises nothing.
            var snapshot = Math.Clamp(value, 0, 100);
            if (snapshot != _progressValue)
            {
                _progressValue = snapshot;
                OnPropertyChanged(nameof(ProgressValue));
            }
        }
    }

    private readonly string _filePath;
    private double _progressValue;
    private bool _disposed;

    public CollectSupportFilesViewModel(string filePath, Translations translations, IWindow window)
    : base(window)
    {
        _filePath = filePath;

        CollectSupportFilesLabel = translations.ResourceOrDefault(nameof(CollectSupportFilesLabel), "");
        CollectSupportFilesCancel = translations.ResourceOrDefault("Application_Cancel", "");
        CollectSupportFilesWait = translations.ResourceOrDefault("CollectSupportFiles_Wait", "");
        CancelGenerateSupportDataCommand = new ActionCommand(OnCancelCollectSupportDataCommandExecuted);

        CanCancel = true;
    }

    private void OnCancelCollectSupportDataCommandExecuted()
    {
        // Cancelling before closing lets the worker see the request at its next check. The ?.
        // makes this a no-op after Dispose has nulled the source.
        _cancellationTokenSource?.Cancel();
        CanCancel = false;
        TryClose(false);
    }

    /// <summary>
    /// Runs on the calling thread while the modal dialog is shown asynchronously on the UI
    /// dispatcher; the dialog closes with true at the end, even after a fault, unless already cancelled.
    /// </summary>
    internal void CollectSupportDataFile()
    {
        // Queued rather than invoked, so the blocking ShowDialog loop does not hold up the archive
        // work on this thread.
        Application.Current.Dispatcher.InvokeAsync(() => Window.ShowDialog());
        var operationResult = TryToGenerateSupportDataFile(_filePath, _cancellationTokenSource.Token);
        // Only Completed has an action; Canceled, Faulted or a null result fall through to the
        // close step.
        switch (operationResult?.OperationStatus)
        {
            case SessionOperationResult.OperationStatusResult.Completed:
                ProgressValue = 100;
                TriggerOpenFileExplorer(operationResult.GeneratedReportFilePath);
                break;
        }

        // The close is queued on the dispatcher. CanCancel false means cancel already closed the
        // dialog with false.
        Application.Current.Dispatcher.InvokeAsync(() =>
        {
            if (CanCancel)
            {
                TryClose(true);
            }
        });
    }

    private SessionOperationResult TryToGenerateSupportDataFile(string supportDataFilePath, CancellationToken token)
    {
        // Starts as Canceled with no path, and every early return on cancellation hands it back
        // unchanged.
        var result = new SessionOperationResult(SessionOperationResult.OperationStatusResult.Canceled, string.Empty);
        // The cut-off is midnight fifteen days before today, so a file created at 23:00 sixteen
        // days ago is left out. The same date bounds the exported event logs.
        var logStartDate = DateTime.Today.AddDays(-15);

        var evtPath = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
        var eventLogApplication = Path.Combine(evtPath, "EventLogs-Application.evtx");
        var eventLogSystem = Path.Combine(evtPath, "EventLogs-System.evtx");
        Directory.CreateDirectory(evtPath);

        var msInfoPath = Path.GetTempFileName();

        // Deletes the archive unless result is Completed, and always tries to remove the temporary
        // event-log folder and the MsInfo file. Any error here is swallowed, so cleanup cannot
        // replace the outcome.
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
            catch { }
        };

        try
        {
            using (var archiveFile = File.Create(supportDataFilePath))
            using (var archive = new ZipArchive(archiveFile, ZipArchiveMode.Create))
            {
                if (token.IsCancellationRequested)
                {
                    // Disposing the archive also closes the underlying file stream. This lets
                    // cleanup delete the archive file while still inside the using blocks.
                    archive.Dispose();
                    cleanup();
                    return result;
                }

                foreach (var file in InTouchEnvironment.SupportDataLogsFolder
                    .EnumerateFiles("*.*", SearchOption.AllDirectories)
                    .Where(file => file.CreationTime >= logStartDate))
                {
                    if (token.IsCancellationRequested)
                    {
                        archive.Dispose();
                        cleanup();
                        return result;
                    }

                    WindowsSupportData.AddLogFileToZip(archive, file);
                }

                //// Event Logs
                if (token.IsCancellationRequested)
                {
                    archive.Dispose();
                    cleanup();
                    return result;
                }

                WindowsSupportData.GenerateEvtxEventLogFile("Application", logStartDate, eventLogApplication);
                WindowsSupportData.GenerateEvtxEventLogFile("System", logStartDate, eventLogSystem);

                // Every file the two exports left in the temporary folder is stored under
                // EventLogs in the archive.
                var applicationAndSystemLogFiles = Directory.GetFiles(evtPath);
                foreach (var file in applicationAndSystemLogFiles)
                {
                    _ = archive.CreateEntryFromFile(file, $@"EventLogs\{Path.GetFileName(file)}");
                }

                ////Exporting the MsInfo file to a temp path, afterwards copying the file to the archive
                if (token.IsCancellationRequested)
                {
                    archive.Dispose();
                    cleanup();
                    return result;
                }

                // The MsInfo entry is added only when the export reports success; otherwise the
                // archive is completed without it.
                var msInfoCreated = WindowsSupportData.GenerateMsInfoFile(msInfoPath);
                if (msInfoCreated)
                {
                    _ = archive.CreateEntryFromFile(msInfoPath, @"MsInfo\MsInfo.nfo");
                }
            }

            // Result must be Completed before cleanup runs, or cleanup would delete the finished
            // archive. The using blocks have already closed the file at this point.
            result = new SessionOperationResult(SessionOperationResult.OperationStatusResult.Completed, supportDataFilePath);
            cleanup();
        }
        catch (Exception ex)
        {
            // On any exception, the partial archive and temporary files are removed, the error is
            // logged, and Faulted is returned with an empty path.
            cleanup();
            Log.For(this).Error(ex);
            return new SessionOperationResult(SessionOperationResult.OperationStatusResult.Faulted, string.Empty);
        }

        return result;
    }

    private static void TriggerOpenFileExplorer(string supportDataFilePath)
    {
        // The /select switch opens the folder with the file highlighted; nothing happens if the
        // file no longer exists.
        if (File.Exists(supportDataFilePath))
        {
            System.Diagnostics.Process.Start("explorer.exe", $"/select,{supportDataFilePath}");
        }
    }

    public override void Dispose()
    {
        if (_disposed)
        {
            return;
        }

        base.Dispose();

        // Nulling the source makes later cancel commands skip it through the ?. operator.
        _cancellationTokenSource?.Dispose();
        _cancellationTokenSource = null;
        _disposed = true;
    }
}
