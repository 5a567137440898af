/*
 * Handles update commands through the same base-handler hooks as the uninstall handler.
 * ExecuteOperation registers an update intent with the client. on_request_failure sorts the status
 * codes into successes and failures. ParseErrorMessageFrom maps failing codes to localized prompts
 * whose severity ranges from Information to Error.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using InTouch.ApiControllers.Domain;
using InTouch.App.Flow.Operations.Commands;
using InTouch.App.Flow.Translation.Streams;
using InTouch.App.Prompts;
using InTouch.App.Services.Shell.Notifications;
using InTouch.Client.Clients;

namespace InTouch.App.Flow.Operations.Nanos.Commands;

internal class UpdateCommandHandler : ServiceSideOperationCommandHandler<RequestUpdateStatusCodes, UpdateCommand>
{
	public UpdateCommandHandler(IInTouchClientFactory client, IPromptsManager promptsService) : base(client, promptsService)
	{
	}

	/// <summary>
	/// Success, AidedSuccess and SkippedSuccess all count as success. RebootRequired and
	/// DownloadFailed count as failures, like the error codes. Unknown values throw
	/// ArgumentOutOfRangeException.
	/// </summary>
	protected override bool on_request_failure(RequestUpdateStatusCodes requestStatus)
	{
		switch (requestStatus)
		{
			case RequestUpdateStatusCodes.Success:
			case RequestUpdateStatusCodes.AidedSuccess:
			case RequestUpdateStatusCodes.SkippedSuccess:
				return false;
			case RequestUpdateStatusCodes.InternalErrorConflictingFullVersion:
			case RequestUpdateStatusCodes.InternalErrorConflictingChannel:
			case RequestUpdateStatusCodes.FailedRegisteringTemporaryCredentials:
			case RequestUpdateStatusCodes.FailedDowngradeRejected:
			case RequestUpdateStatusCodes.FailedIsRunning:
			case RequestUpdateStatusCodes.FailedRegisteringMultipleOperations:
			case RequestUpdateStatusCodes.RebootRequired:
			case RequestUpdateStatusCodes.DownloadFailed:
			case RequestUpdateStatusCodes.FailedGeneric:
			case RequestUpdateStatusCodes.Error:
				return true;
			default:
				throw new ArgumentOutOfRangeException(nameof (requestStatus), requestStatus, null);
		}
	}

	protected override Task<(RequestUpdateStatusCodes status, string nanoId, IReadOnlyCollection<string>? errorParameters)> ExecuteOperation(UpdateCommand command)
	{
		// Sends app, channel and version with an empty fourth argument. CommercialVersion and
		// RelatedApps are not passed to the client.
		return this.Client.RegisterUpdateIntentFor(command.App, command.Channel, command.Version, string.Empty);
	}

	protected override (string title, string message, PromptType promptType) ParseErrorMessageFrom(RequestUpdateStatusCodes requestStatus, UpdateCommand command, Translations translations, IReadOnlyCollection<string> errorParameters)
	{
		// Shared title from Prompt_Update_Title filled with the app name.
		string text = string.Format(translations.Resources["Prompt_Update_Title"], command.App);
		switch (requestStatus)
		{
			case RequestUpdateStatusCodes.InternalErrorConflictingChannel:
				return new ValueTuple<string, string, PromptType>(text, translations.Resources["Error_DataConsistency"], PromptType.Error);
			// A full-version conflict and a temporary-credentials failure fall through to the same
			// data-consistency Error prompt.
			case RequestUpdateStatusCodes.InternalErrorConflictingFullVersion:
			case RequestUpdateStatusCodes.FailedRegisteringTemporaryCredentials:
				return new ValueTuple<string, string, PromptType>(text, translations.Resources["Error_DataConsistency"], PromptType.Error);
			// A download failure reuses the data-consistency message, but only at Information
			// severity.
			case RequestUpdateStatusCodes.DownloadFailed:
				return new ValueTuple<string, string, PromptType>(text, translations.Resources["Error_DataConsistency"], PromptType.Information);
			case RequestUpdateStatusCodes.FailedDowngradeRejected:
				return new ValueTuple<string, string, PromptType>(text, string.Format(translations.Resources["Error_Install_VersionDowngradeRejected"], command.App), PromptType.Warning);
			// A required restart is reported as Information, not as an error.
			case RequestUpdateStatusCodes.RebootRequired:
				return new ValueTuple<string, string, PromptType>(text, string.Format(translations.Resources["Error_Update_RestartRequired"], command.App), PromptType.Information);
			case RequestUpdateStatusCodes.FailedGeneric:
				return new ValueTuple<string, string, PromptType>(text, string.Format(translations.Resources["Error_Update_FailedGeneric"], command.App), PromptType.Error);
			case RequestUpdateStatusCodes.FailedIsRunning:
				// This message gets both the app name and the requested version as format
				// arguments.
				return new ValueTuple<string, string, PromptType>(text, string.Format(translations.Resources["Error_Install_FailedDueToProcessesRunning"], command.App, command.Version), PromptType.Warning);
			case RequestUpdateStatusCodes.FailedRegisteringMultipleOperations:
				return new ValueTuple<string, string, PromptType>(text, translations.Resources["Error_Update_OngoingOperation"], PromptType.Warning);
			// The success codes and Error have no case here, so they yield the default tuple with
			// a null title and message.
			default:
				return default(ValueTuple<string, string, PromptType>);
		}
	}
}
