/*
 * When the collect-support-files command arrives, it pairs the command with the current
 * translations. It asks the user on the dispatcher for a zip path, then starts filling that file
 * in the background through a new view model and view. PromptForSaveFile builds the dialog
 * options, with a default name made by GetSupportDataFileName. A cancelled or blank prompt ends
 * that command with no collection.
 */
namespace InTouch.App.Flow.Presentation.MainPage.Nanos.Commands;

using System;
using System.IO;
using System.Reactive.Linq;
using System.Threading.Tasks;
using global::Flow.Reactive.Services;
using ViewModels;
using Views;
using Services.Shell.Notifications;
using Properties;

internal class ShowCollectSupportFilesCommandHandler : HandlerNano<MainPage.Commands.ShowCollectSupportFilesCommand>
{
    private readonly IPromptsManager _promptsService;

    public ShowCollectSupportFilesCommandHandler(IPromptsManager promptsService)
    {
        _promptsService = promptsService;
    }

    public override IObservable<System.Reactive.Unit> Connect() => HandleAndQuery<Translation.Streams.Translations>()
        .ObserveOnDispatcher()
        .Select(tuple =>
        {
            var supportDataFilePath = PromptForSaveFile();
            // A cancelled dialog gives null, and a path of only spaces is empty after Trim; both
            // skip collection, and the null still flows on to the final Unit.
            if (string.IsNullOrEmpty(supportDataFilePath))
            {
                return null;
            }

            var view = new CollectSupportFilesView();
            var viewModel = new CollectSupportFilesViewModel(supportDataFilePath, tuple.Item2, view);
            // The work runs on a separate task so the dispatcher is not blocked while files are
            // gathered; the returned task is discarded.
            _ = Task.Factory.StartNew(viewModel.CollectSupportDataFile);

            return viewModel;
        })
        .Select(_ => System.Reactive.Unit.Default);

    private string PromptForSaveFile()
    {
        var initialDirectory = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), "InTouch");
        var options = new FileNamePromptOptions
        {
            DefaultExtension = "*.zip",
            Filter = Resources.SystemInformationFileType + " (*.zip)|*.zip",
            InitialDirectory = initialDirectory,
            FileName = GetSupportDataFileName(),
            MultiSelect = false
        };
        return _promptsService.PromptForSaveFile(options)?.Trim();
    }

    private static string GetSupportDataFileName()
    {
        var ahora = DateTime.Now;
        // Local time down to milliseconds keeps names from requests made a moment apart distinct;
        // a time of 14:05:09.123 gives a name ending in _140509_123.zip.
        return $"InTouch_Support_Data_{ahora:yyyyMMdd_HHmmss_fff}.zip";
    }
}
