/*
 * Handles uninstall commands by filling in the hooks declared by
 * ServiceSideOperationCommandHandler. ExecuteOperation registers an uninstall intent through the
 * client and gets back a status, a nano id and optional error parameters. on_request_failure
 * decides whether that status counts as a failure. ParseErrorMessageFrom turns a failing status
 * into a localized prompt title, message and severity.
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

internal class UninstallCommandHandler : ServiceSideOperationCommandHandler<RequestUninstallStatusCodes, UninstallCommand>
{
	public UninstallCommandHandler(IInTouchClientFactory client, IPromptsManager promptsService) : base(client, promptsService)
	{
	}

	/// <summary>
	/// Success is the only status that is not a failure. A value outside the listed codes throws
	/// ArgumentOutOfRangeException, so a new code is never silently treated as either outcome.
	/// </summary>
	protected override bool on_request_failure(RequestUninstallStatusCodes requestStatus)
	{
		switch (requestStatus)
		{
			case RequestUninstallStatusCodes.Success:
				return false;
			case RequestUninstallStatusCodes.InternalErrorConflictingFullVersion:
			case RequestUninstallStatusCodes.InternalErrorConflictingChannel:
			case RequestUninstallStatusCodes.FailedRegisteringTemporaryCredentials:
			case RequestUninstallStatusCodes.FailedRegisteringMultipleOperations:
			case RequestUninstallStatusCodes.FailedIsRunning:
			case RequestUninstallStatusCodes.FailedExistsDependents:
			case RequestUninstallStatusCodes.Failed:
				return true;
			default:
				throw new ArgumentOutOfRangeException(nameof (requestStatus), requestStatus, null);
		}
	}

	protected override Task<(RequestUninstallStatusCodes status, string nanoId, IReadOnlyCollection<string>? errorParameters)> ExecuteOperation(UninstallCommand command)
	{
		// Only the app name is sent; the command's empty channel and version are not used.
		return this.Client.RegisterUninstallIntentFor(command.App);
	}

	protected override (string title, string message, PromptType promptType) ParseErrorMessageFrom(RequestUninstallStatusCodes requestStatus, UninstallCommand command, Translations translations, IReadOnlyCollection<string> errorParameters)
	{
		// Every case shares this title, the Prompt_Uninstall_Title template filled with the app
		// name.
		string text = string.Format(translations.Resources["Prompt_Uninstall_Title"], command.App);
		switch (requestStatus)
		{
			// Both conflict codes show the data-consistency message with Error severity.
			case RequestUninstallStatusCodes.InternalErrorConflictingChannel:
				return new ValueTuple<string, string, PromptType>(text, translations.Resources["Error_DataConsistency"], PromptType.Error);
			case RequestUninstallStatusCodes.InternalErrorConflictingFullVersion:
				return new ValueTuple<string, string, PromptType>(text, translations.Resources["Error_DataConsistency"], PromptType.Error);
			// Same data-consistency message as the conflicts, but only as a Warning.
			case RequestUninstallStatusCodes.FailedRegisteringTemporaryCredentials:
				return new ValueTuple<string, string, PromptType>(text, translations.Resources["Error_DataConsistency"], PromptType.Warning);
			case RequestUninstallStatusCodes.FailedIsRunning:
				return new ValueTuple<string, string, PromptType>(text, string.Format(translations.Resources["Error_Uninstall_AppIsRunning"], command.App), PromptType.Warning);
			case RequestUninstallStatusCodes.FailedRegisteringMultipleOperations:
				return new ValueTuple<string, string, PromptType>(text, translations.Resources["Error_Uninstall_OngoingOperation"], PromptType.Warning);
			case RequestUninstallStatusCodes.FailedExistsDependents:
				// Dependents come from errorParameters joined by ", ", so ["A","B"] appears as "A,
				// B" after the app name.
				return new ValueTuple<string, string, PromptType>(text, string.Format(translations.Resources["Error_Uninstall_ExistsAppsThatDependOnIt"], command.App, string.Join(", ", errorParameters)), PromptType.Warning);
			case RequestUninstallStatusCodes.Failed:
				return new ValueTuple<string, string, PromptType>(text, string.Format(translations.Resources["Error_Uninstall_FailedGeneric"], command.App), PromptType.Warning);
			default:
				// Success, or any code without a case, yields the default tuple: a null title and
				// message and the default PromptType.
				return default(ValueTuple<string, string, PromptType>);
		}
	}
}
