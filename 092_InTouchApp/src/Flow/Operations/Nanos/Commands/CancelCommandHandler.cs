/*
 * Handles cancel requests. Each request first flags the matching report in the service-side
 * history as Canceling. It then asks the installation client to cancel that operation id, keeping
 * the translations alongside the reply. On the UI dispatcher, a NotFound or Error reply shows a
 * warning prompt. Any other reply shows nothing.
 */
using Flow.Reactive.Services;
using Flow.Rx.Extensions;
using InTouch.ApiControllers.Domain;
using InTouch.App.Flow.Operations.Commands;
using InTouch.App.Flow.Operations.Streams;
using InTouch.App.Flow.Translation.Streams;
using InTouch.App.Prompts;
using InTouch.App.Services.Shell.Notifications;
using InTouch.Client.Clients;
using InTouch.Client.Clients.Installation;
using Reactive.Bindings.Extensions;
using System.Reactive;
using System.Reactive.Linq;
using System.Reactive.Threading.Tasks;

namespace InTouch.App.Flow.Operations.Nanos.Commands
{
	internal class CancelCommandHandler
		: HandlerNano<CancelCommand>
	{
		private readonly IPromptsManager _promptsService;
		private readonly IInstallationClient _client;

		public CancelCommandHandler(IInTouchClientFactory client, IPromptsManager promptsService)
		{
			_promptsService = promptsService;
			// The installation client is created once from the factory and reused for every cancel
			// request.
			_client = client.GenerateInstallationClient();
		}

		public override IObservable<Unit> Connect()
		{
			return HandleAndQuery<Translations>()
				.ConcatSelect(payload =>
				{
					var (cmd, translations) = payload;
					return Observable.Return(Unit.Default)
						.Update<Unit, ServiceSideOperationsHistory>(this, (_, history) =>
						{
							var operations = history.Ensure(cmd.App);
							// SingleOrDefault throws if two reports in one app's list share the
							// id, so ids must be unique per app. An unknown id just flags nothing.
							var operation = operations.SingleOrDefault(r => r.Id == cmd.OperationId);
							if (operation == null)
							{
								return;
							}

							operation.Canceling = true;
							history.Update(cmd.App, operations);
						})
						.ConcatSelect(_ => _client.CancelOperation(cmd.OperationId).ToObservable())
						.Select(response => (response, translations));
				})
				.ObserveOnUIDispatcher()
				.PerformAction(payload =>
				{
					// Only these two codes open a prompt. Any other status code falls through
					// silently.
					switch (payload.Item1)
					{
						case RequestCancelOperationStatusCode.NotFound:
							_promptsService.PromptAndOpen(new Prompt(
								payload.Item2.Resources["Prompt_Cancel_Title"], 
								payload.Item2.Resources["Error_Cancel_NotFound"],
								PromptType.Warning,
								PromptOptionSet.Ok,
								PromptOption.Ok));
							break;

						case RequestCancelOperationStatusCode.Error:
							_promptsService.PromptAndOpen(new Prompt(
								payload.Item2.Resources["Prompt_Cancel_Title"], 
								payload.Item2.Resources["Error_Cancel_Error"],
								PromptType.Warning,
								PromptOptionSet.Ok,
								PromptOption.Ok));
							break;
					}
				});
		}
	}
}
