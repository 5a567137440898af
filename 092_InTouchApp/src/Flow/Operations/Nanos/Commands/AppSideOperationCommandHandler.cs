/*
 * Base for handlers whose operation runs inside the app. Each command arrives paired with the
 * current translations. The handler first stamps the shared AppSideOperationReport as Started with
 * the command's type name and app. It then runs the subclass's ExecuteOperation once. A false
 * result shows an error prompt on the UI dispatcher. The command returned by the operation then
 * marks the report Finished, but only if the report still describes that command.
 */
using Flow.Reactive.Services;
using Flow.Rx.Extensions;
using InTouch.App.Flow.Operations.Commands;
using InTouch.App.Flow.Operations.Streams;
using InTouch.App.Flow.Translation.Streams;
using InTouch.App.Prompts;
using InTouch.App.Services.Shell.Notifications;
using Reactive.Bindings.Extensions;
using System.Reactive;
using System.Reactive.Linq;

namespace InTouch.App.Flow.Operations.Nanos.Commands
{
	internal abstract class AppSideOperationCommandHandler<TCommand>
		: HandlerNano<TCommand>
		where TCommand : AppSideOperationCommand
	{
		/// <summary>
		/// Subclass contract: the bool reports success, and the returned command is the one matched
		/// against the report when it is closed.
		/// </summary>
		protected abstract Task<(bool, TCommand)> ExecuteOperation(TCommand command);

		private readonly IPromptsManager _promptsService;

		protected AppSideOperationCommandHandler(IPromptsManager promptsService)
		{
			_promptsService = promptsService;
		}

		public override IObservable<Unit> Connect()
		{
			return HandleAndQuery<Translations>()
				.MergeSelect(payload => RegisterOperation(payload.Item1).Concat(ExecuteOperation(payload.Item1, payload.Item2)));
		}

		private IObservable<Unit> RegisterOperation(TCommand command)
		{
			return Observable.Return(command)
				.Update<TCommand, AppSideOperationReport>(this, (_, report) =>
				{
					report.Type = command.GetType().Name;
					report.Application = command.App;
					report.Status = AppSideOperationStatus.Started;
				});
		}

		/// <summary>
		/// Resource keys come from the command's runtime type name. A command class X reads
		/// "X_Title" and "X_Error", and the app fills placeholder {0} of the error text. Overrides
		/// that return null title, null message and PromptType.None suppress the prompt.
		/// </summary>
		protected virtual (string, string, PromptType) ParseErrorMessageFrom(TCommand command, Translations translations)
		{
			var title = translations.Resources[$"{command.GetType().Name}_Title"];
			var message = string.Format(translations.Resources[$"{command.GetType().Name}_Error"], command.App);
			return (title, message, PromptType.Error);
		}

		private IObservable<Unit> ExecuteOperation(TCommand command, Translations translations)
		{ 
			// Replay with AutoConnect shares one run of the async operation between the rejection
			// and execution branches; without it each subscriber would start the operation again.
			var operation = Observable.FromAsync(() => ExecuteOperation(command)).Replay().AutoConnect();

			var rejection = operation
				.Where(response => response.Item1 is false)
				.ObserveOnUIDispatcher()
				.Do(_ =>
				{
					var (title, message, type) = ParseErrorMessageFrom(command, translations);
					// This all-empty tuple means there is nothing to show, so no prompt is opened.
					if (title == null && message == null && type == PromptType.None)
					{
						return;
					}

					_promptsService.PromptAndOpen(new Prompt(title, message, type, PromptOptionSet.Ok, PromptOption.Ok));
				})
				.Select(_ => Unit.Default);

			// This branch runs whatever the success flag was, so a failed operation still closes
			// its report.
			var execution = operation.Select(response => response.Item2).Update<TCommand, AppSideOperationReport>(
				this, (c, report) =>
				{
					// There is one shared report. If a later command has re-stamped it with
					// another app or type, this result leaves it alone instead of finishing the
					// other command's entry.
					if (!report.Application.Equals(c.App) || !report.Type.Equals(c.GetType().Name))
					{
						return;
					}

					report.Status = AppSideOperationStatus.Finished;
				});

			return Observable.Merge(rejection, execution);
		}
	}
}
