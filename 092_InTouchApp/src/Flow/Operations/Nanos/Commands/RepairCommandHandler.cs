/*
 * Registers a repair intent for an app with the installation service and reports the outcome to
 * the user. The base handler drives the steps. ExecuteOperation sends the app, channel and version
 * and gets back a status, an operation id and error parameters. on_request_failure then decides
 * whether that status is a failure. For failures, ParseErrorMessageFrom picks the localized title,
 * message and prompt severity that the base handler shows.
 */
using System.Collections.Generic;
using System.Reactive;
using System;
using System.Threading.Tasks;

using Flow.Reactive.Services;
using InTouch.ApiControllers.Domain;
using InTouch.Client.Clients;
using InTouch.App.Flow.Operations.Commands;
using InTouch.App.Flow.Translation.Streams;
using InTouch.App.Prompts;
using InTouch.App.Services.Shell.Notifications;

namespace InTouch.App.Flow.Operations.Nanos.Commands;

internal class RepairCommandHandler : ServiceSideOperationCommandHandler<
    RequestRepairStatusCodes,
    RepairCommand>
{
    public RepairCommandHandler(IInTouchClientFactory client, IPromptsManager promptsService)
        : base(client, promptsService) {}

    /// <summary>
    /// None is the only listed status treated as success, and every other listed code is a failure.
    /// An unlisted value throws instead of being classified either way.
    /// </summary>
    protected override bool on_request_failure(RequestRepairStatusCodes requestStatus) {
        switch (requestStatus) {
            case RequestRepairStatusCodes.None:
                return false;
            case RequestRepairStatusCodes.DataInconsistencies:
            case RequestRepairStatusCodes.MissingMandatoryInputs:
            case RequestRepairStatusCodes.InstalledVersionWasNotFound:
            case RequestRepairStatusCodes.VersionFolderIsMissing:
            case RequestRepairStatusCodes.AppStillRunning:
            case RequestRepairStatusCodes.RepairIntentOperationAlreadyOngoing:
            case RequestRepairStatusCodes.RepairIntentCreationFailed:
            case RequestRepairStatusCodes.HealingInProgress:
                return true;
            default:
                throw new ArgumentOutOfRangeException(nameof(requestStatus), requestStatus, null);
        }
    }

    /// <summary>
    /// The returned nanoId becomes the Id of the Queued or Failed report that the base class writes
    /// into the operation history.
    /// </summary>
    protected override Task<(RequestRepairStatusCodes status, string nanoId, IReadOnlyCollection<string> errorParameters)> ExecuteOperation(RepairCommand command)
        => Client.RegisterRepairIntentFor(command.App, command.Channel, command.Version);

    protected override (string title, string message, PromptType promptType) ParseErrorMessageFrom(
        RequestRepairStatusCodes requestStatus,
        RepairCommand command,
        Translations translations,
        IReadOnlyCollection<string> errorParameters) {
        // The app name fills placeholder {0} of the title resource, so every prompt for this
        // command shares the same title.
        var title = string.Format(translations.Resources["Prompt_Repair_Title"], command.App);

        switch (requestStatus) {
            case RequestRepairStatusCodes.DataInconsistencies:
                return (title,
                    translations.Resources["Error_DataConsistency"],
                    PromptType.Error);

            case RequestRepairStatusCodes.MissingMandatoryInputs:
                return (title,
                    translations.Resources["Error_Repair_VersionIsMandatoryWhenChannelIsSet"],
                    PromptType.Warning);

            // Reuses the data-consistency text but as a warning, while DataInconsistencies shows
            // the same text as an error.
            case RequestRepairStatusCodes.InstalledVersionWasNotFound:
                return (title,
                    translations.Resources["Error_DataConsistency"],
                    PromptType.Warning);

            case RequestRepairStatusCodes.VersionFolderIsMissing:
                return (title,
                    translations.Resources["Error_Repair_VersionIsNotInstalled"],
                    PromptType.Warning);

            case RequestRepairStatusCodes.AppStillRunning:
                return (title,
                    translations.Resources["Error_Repair_AppIsRunning"],
                    PromptType.Warning);

            case RequestRepairStatusCodes.RepairIntentOperationAlreadyOngoing:
                return (title,
                    translations.Resources["Error_Repair_OngoingOperation"],
                    PromptType.Warning);

            // This is the only message formatted with the app name, in the same way as the title.
            case RequestRepairStatusCodes.RepairIntentCreationFailed:
                return (title,
                    string.Format(translations.Resources["Error_Repair_FailedGeneric"], command.App),
                    PromptType.Error);

            // An ongoing healing is shown as information rather than as a warning or error.
            case RequestRepairStatusCodes.HealingInProgress:
                return (title,
                    translations.Resources["Error_Repair_HealingIsRunning"],
                    PromptType.Information);

            // An all-default tuple (null title and message, type 0) tells the base handler to skip
            // the prompt. None never reaches here, because the base only asks for a message when
            // on_request_failure returned true.
            default:
                return default;
        }
    }
}
