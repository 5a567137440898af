/*
 * Runs one installation operation per incoming command and records its life cycle in the persisted
 * OperationsHistory. Each command first gets a placeholder report under the "Requesting" id. Then
 * the subclass's request runs once, and its result is shared by two branches. One branch replaces
 * the placeholder with a report under the returned operation id. The other shows an error prompt
 * on the UI dispatcher when the subclass reports a failure. Subclasses supply the request, the
 * failure test and the error text, and they use the installation client created in the
 * constructor.
 */
using System;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using System.Reactive.Threading.Tasks;
using System.Threading.Tasks;
using Flow.Reactive.Services;
using Flow.Rx.Extensions;
using InTouch.App.Flow.Operations.Commands;
using InTouch.App.Flow.Operations.Streams;
using InTouch.App.Flow.Translation.Streams;
using InTouch.App.Services.Shell.Notifications;
using InTouch.Client.Clients;
using InTouch.Client.Clients.Installation;
using Reactive.Bindings.Extensions;
using Prompt = InTouch.App.Prompts.Prompt;
using PromptOption = InTouch.App.Prompts.PromptOption;
using PromptOptionSet = InTouch.App.Prompts.PromptOptionSet;
using PromptType = InTouch.App.Prompts.PromptType;

namespace InTouch.App.Flow.Operations.Nanos.Commands;

internal abstract class OperationCommandHandler<TStatus, TCommand> : HandlerNano<TCommand>
    where TCommand : OperationCommand
{
    private readonly IPromptsService _promptsService;
    /// <summary>
    /// Created once per handler from the factory and left protected so that subclass
    /// ExecuteOperation implementations can issue requests through it.
    /// </summary>
    protected readonly IInstallationClient Client;

    /// <summary>
    /// Defer matters because calling ExecuteOperation starts the request Task at once. Deferring it
    /// means the request starts only after Concat has finished the registration, so the placeholder
    /// is always in the history before the response can replace it.
    /// </summary>
    public override IObservable<Unit> Connect() =>
        HandleAndQuery<Translations>()
                .ConcatSelect(payload => RegisterOperation(payload.command).Concat(
                                                                                   Observable.Defer(() => ExecuteOperation(payload.command, payload.query))));

    /// <summary>
    /// Writes a placeholder report for the command's app. The report keeps the default Id,
    /// RequestingId, and the Requesting status.
    /// </summary>
    private IObservable<Unit> RegisterOperation(TCommand command)
    {
        var operationReport = new OperationReport
                              {
                                      Name = command.App,
                                      Status = OperationStatus.Requesting,
                                      Percentage = default,
                                      Context = command.Context,
                                      Channel = command.Channel,
                                      Version = command.Version,
                                      CommercialVersion = command.CommercialVersion,
                                      RelatedApps = command.RelatedApps
                              };

        // The emitted value is ignored inside the lambda. The lambda works on the captured
        // operationReport and mutates the history it is given.
        return Observable.Return(operationReport)
                         .Update(this, (OperationReport _, OperationsHistory history) =>
                                       {
                                           // Ensure creates an empty list when the app has no
                                           // entry yet, so the reports collection is never missing
                                           // here.
                                           var reports = history.Ensure(command.App);

                                           // SingleOrDefault throws if more than one report
                                           // already has the Requesting id, so the code relies on
                                           // at most one placeholder per app.
                                           var existing = reports.SingleOrDefault(r => r.Id == operationReport.Id);

                                           // Removing any earlier placeholder first means that
                                           // repeated commands for the same app leave one
                                           // Requesting report rather than piling them up.
                                           if (existing != null)
                                           {
                                               reports.Remove(existing);
                                           }

                                           reports.Add(operationReport);
                                       });
    }

    /// <summary>
    /// Turns the subclass's (status, id) result into a tuple with a failed flag and feeds both the
    /// prompt branch and the history branch from it.
    /// </summary>
    private IObservable<Unit> ExecuteOperation(TCommand command, Translations translations)
    {
        // The response is shared with Replay and RefCount so the prompt branch and the history
        // branch both use the single execution instead of each starting the request, and a branch
        // that subscribes after the response arrived still receives it.
        IObservable<(TStatus response, string id, bool failed)> responses = ExecuteOperation(command).ToObservable()
                                                                                                     .Select(response =>
                                                                                                                     (response.Item1, response.Item2,
                                                                                                                      failed: on_request_failure(response.Item1)))
                                                                                                     .Replay(1).RefCount();

        // Only failed responses reach the prompt. The switch to the UI dispatcher comes before the
        // Do because showing the prompt touches the UI.
        IObservable<Unit> notifyIfFailed = responses.Where(response => response.failed)
                                                    .ObserveOnUIDispatcher()
                                                    .Do(response =>
                                                        {
                                                            var prompt = ParseErrorMessageFrom(response.response, command, translations);

                                                            // A subclass returns (null, null, default) to show
                                                            // that the failure needs no prompt. The branch then
                                                            // just completes without opening anything.
                                                            if (prompt.header == null && prompt.message == null && prompt.type == default)
                                                            {
                                                                return;
                                                            }

                                                            // The prompt is built with the Ok option set and
                                                            // Cancel as its extra option.
                                                            _promptsService.PromptAndOpen(new Prompt(prompt.header, prompt.message, prompt.type,
                                                                                    PromptOptionSet.Ok,
                                                                                    PromptOption.Cancel));
                                                        })
                                                    .Select(_ => Unit.Default);

        // This branch runs for every response, not only failures. It swaps the placeholder for a
        // real report.
        IObservable<Unit> registerFailed = responses.Update(this, ((TStatus response, string id, bool failed) response, OperationsHistory history) =>
                                                                          {
                                                                              var operations = history.Ensure(command.App);
                                                                              // Removes the placeholder written by
                                                                              // RegisterOperation, whether the request succeeded
                                                                              // or failed.
                                                                              var requesting = operations.SingleOrDefault(r => r.Id == OperationReport.RequestingId);

                                                                              if (requesting != null)
                                                                              {
                                                                                  operations.Remove(requesting);
                                                                              }

                                                                              (TStatus _, string operationId, bool failed) = response;

                                                                              // If a report with the returned operation id is
                                                                              // already in the list, it is left as it is and no
                                                                              // second report is added. The placeholder is still
                                                                              // removed.
                                                                              if (operations.Any(r => r.Id == operationId))
                                                                              {
                                                                                  return;
                                                                              }

                                                                              // The status comes from the failed flag. A
                                                                              // successful request becomes Started, and a failed
                                                                              // one is recorded as Finished at once, with
                                                                              // Percentage at 0.
                                                                              var report = new OperationReport
                                                                                           {
                                                                                                   Id = operationId,
                                                                                                   Name = command.App,
                                                                                                   Status = !failed ? OperationStatus.Started : OperationStatus.Finished,
                                                                                                   Percentage = default,
                                                                                                   Context = command.Context,
                                                                                                   Channel = command.Channel,
                                                                                                   Version = command.Version,
                                                                                                   CommercialVersion = command.CommercialVersion,
                                                                                                   RelatedApps = command.RelatedApps
                                                                                           };

                                                                              operations.Add(report);

                                                                              // Writes the edited list back under the report's
                                                                              // name, which is command.App.
                                                                              history.UpdateOrInsert(report.Name, operations);
                                                                          });

        // Subscribing to both branches triggers the shared response through RefCount. Replay(1)
        // hands the same result to whichever branch subscribes second.
        return Observable.Merge(notifyIfFailed, registerFailed);
    }

    protected OperationCommandHandler(IInTouchClientFactory client, IPromptsService promptsService)
    {
        _promptsService = promptsService;
        Client = client.GenerateInstallationClient();
    }

    /// <summary>
    /// Returns true when the status means the request failed. That value drives both the prompt and
    /// the Started/Finished choice.
    /// </summary>
    protected abstract bool on_request_failure(TStatus requestStatus);
    /// <summary>
    /// Performs the request and returns its status along with the operation id under which the
    /// report is stored.
    /// </summary>
    protected abstract Task<(TStatus status, string operationId)> ExecuteOperation(TCommand command);

    /// <summary>
    /// Builds the prompt for a failed status; returning all-null/default suppresses the prompt.
    /// </summary>
    protected abstract (string header, string message, PromptType type) ParseErrorMessageFrom(TStatus requestStatus, TCommand command, Translations translations);
}
