/*
 * Specializes the service-side operation handler for installs. It asks the client to register an
 * install intent for the command's app, channel and version. It then classifies the returned
 * status code as a failure or not. Each failure code maps to a localized prompt with its own
 * title, message and severity.
 */
using InTouch.ApiControllers.Domain;
using InTouch.App.Flow.Operations.Commands;
using InTouch.App.Flow.Translation.Streams;
using InTouch.App.Prompts;
using InTouch.App.Services.Shell.Notifications;
using InTouch.Client.Clients;

namespace InTouch.App.Flow.Operations.Nanos.Commands
{
	internal class InstallCommandHandler
		: ServiceSideOperationCommandHandler<RequestInstallStatusCodes, InstallCommand>
	{
		public InstallCommandHandler(IInTouchClientFactory client, IPromptsManager promptsService) : base(client, promptsService)
		{
		}

		/// <summary>
		/// The nine listed codes count as failures. Any other declared enum value is a success. A
		/// value outside the enum, such as an integer cast from an unknown server code, throws
		/// ArgumentOutOfRangeException rather than being treated as success.
		/// </summary>
		protected override bool on_request_failure(RequestInstallStatusCodes requestStatus)
		{
			return requestStatus switch
			{
				RequestInstallStatusCodes.ChannelCombinationNotFound or
					RequestInstallStatusCodes.ChannelPathTampered or
					RequestInstallStatusCodes.ChannelContentTampered or
					RequestInstallStatusCodes.AppAlreadyInstalled or
					RequestInstallStatusCodes.AppManifestNotFound or
					RequestInstallStatusCodes.VersionDowngradeRejected or
					RequestInstallStatusCodes.OngoingOperation or
					RequestInstallStatusCodes.RestartRequired or
					RequestInstallStatusCodes.InstallOrExecuteFailed => true,
				_ when Enum.IsDefined(requestStatus) => false,
				_ => throw new ArgumentOutOfRangeException(nameof(requestStatus), requestStatus, null)
			};
		}

		protected override Task<(RequestInstallStatusCodes, string?, IReadOnlyCollection<string>)> 
			ExecuteOperation(InstallCommand command)
			=> Client.RegisterInstallIntentFor(command.App, command.Channel, command.Version, string.Empty, true);

		/// <summary>
		/// Each of the nine failure codes in on_request_failure has its own arm here, so every
		/// failure gets a message. errorParameters is not used in this mapping.
		/// </summary>
		protected override (string, string, PromptType) ParseErrorMessageFrom(
			RequestInstallStatusCodes requestStatus, 
			InstallCommand command, 
			Translations translations,
			IReadOnlyCollection<string> errorParameters)
		{
			// The title is formatted with the app name before the switch, so every arm shares the
			// same title.
			var title = string.Format(translations.Resources["Prompt_Install_Title"], command.App);
			// The three channel codes share Error_DataConsistency without the app name. The other
			// codes put the app into {0}. Severity is Information for AppAlreadyInstalled and
			// RestartRequired, Warning for VersionDowngradeRejected and OngoingOperation, and
			// Error for the rest. Unlisted codes yield the default tuple: null strings and
			// PromptType's default value.
			return requestStatus switch
			{
				RequestInstallStatusCodes.ChannelCombinationNotFound => 
					(title, translations.Resources["Error_DataConsistency"], PromptType.Error),

				RequestInstallStatusCodes.ChannelPathTampered 
					=> (title, translations.Resources["Error_DataConsistency"], PromptType.Error),

				RequestInstallStatusCodes.ChannelContentTampered
					=> (title, translations.Resources["Error_DataConsistency"], PromptType.Error),

				RequestInstallStatusCodes.AppAlreadyInstalled =>
					(title, string.Format(translations.Resources["Error_Install_AppAlreadyInstalled"], command.App),
						PromptType.Information),

				RequestInstallStatusCodes.AppManifestNotFound =>
					(title, string.Format(translations.Resources["Error_Install_AppManifestNotFound"], command.App),
						PromptType.Error),

				RequestInstallStatusCodes.VersionDowngradeRejected =>
					(title, string.Format(translations.Resources["Error_Install_VersionDowngradeRejected"], command.App),
						PromptType.Warning),

				RequestInstallStatusCodes.RestartRequired =>
					(title, string.Format(translations.Resources["Error_Install_RestartRequired"], command.App),
						PromptType.Information),

				RequestInstallStatusCodes.InstallOrExecuteFailed =>
					(title, string.Format(translations.Resources["Error_Install_FailedGeneric"], command.App),
						PromptType.Error),

				RequestInstallStatusCodes.OngoingOperation => 
					(title, translations.Resources["Error_Install_OngoingOperation"], PromptType.Warning),

				_ => default
			};
		}
	}
}
