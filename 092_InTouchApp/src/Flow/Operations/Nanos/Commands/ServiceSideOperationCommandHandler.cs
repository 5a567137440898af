/*
 * Base for operations carried out by the installation service. For each incoming command paired
 * with the current translations, it first writes a Requesting report into the operation history
 * and then calls the service. It then does two things with the single response: it shows a prompt
 * when the status counts as a failure, and it replaces the placeholder with a Queued or Failed
 * report keyed by the returned nano id. Subclasses supply the service call, the failure test and
 * the prompt content.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using System.Threading.Tasks;
using Reactive.Bindings.Extensions;
using Flow.Reactive.Services;
using Flow.Rx.Extensions;
using InTouch.Client.Clients;
using InTouch.App.Flow.Operations.Commands;
using InTouch.App.Flow.Operations.Streams;
using InTouch.App.Flow.Translation.Streams;
using InTouch.App.Prompts;
using InTouch.App.Services.Shell.Notifications;

namespace InTouch.App.Flow.Operations.Nanos.Commands;

internal abstract class ServiceSideOperationCommandHandler<TStatus, TCommand> : HandlerNano<TCommand>
    where TCommand : ServiceSideOperationCommand
{
    private readonly IPromptsManager _promptsService;
    /// <summary>
    /// Created once from the factory in the constructor and used by subclasses in their
    /// ExecuteOperation.
    /// </summary>
    protected readonly InTouch.Client.Clients.Installation.IInstallationClient Client;

    /// <summary>
    /// Concat subscribes to the service call only after the Requesting report has been written, so
    /// the placeholder exists before the response tries to replace it.
    /// </summary>
    public override IObservable<Unit> Connect() => HandleAndQuery<Translations>()
        .MergeSelect(payload =>
            RegisterOperation(payload.Item1).Concat(ExecuteOperation(payload.Item1, payload.Item2)));

    private IObservable<Unit> RegisterOperation(TCommand command) {
        // Id is left at its default here. The removal below drops any earlier report with that
        // same id, so repeated requests do not pile up placeholders.
        var operationReport = new ServiceSideOperationReport {
            Name = command.App,
            Status = ServiceSideOperationStatus.Requesting,
            Percentage = 0,
            Context = command.Context,
            Channel = command.Channel,
            Version = command.Version,
            CommercialVersion = command.CommercialVersion,
            RelatedApps = command.RelatedApps
        };

        return Observable.Return(operationReport)
            .Update(this, (ServiceSideOperationReport _, ServiceSideOperationsHistory history) => {
                var appReports = history.Ensure(command.App);
                // Remove 'Requesting' operation report
                var requestingReport = appReports.SingleOrDefault(r => r.Id == operationReport.Id);
                if (requestingReport != null) {
                    appReports.Remove(requestingReport);
                }
                appReports.Add(operationReport);
            });
    }

    private IObservable<Unit> ExecuteOperation(TCommand command, Translations translations) {
        // Replay with AutoConnect shares one service call between the prompt and history branches;
        // without it each subscriber would send the request again.
        var observableResponse = Observable
            .FromAsync(() => ExecuteOperation(command))
            .Select(response =>
                (response.status, response.nanoId, on_request_failure(response.status),
                    response.errorParameters))
            .Replay()
            .AutoConnect();

        // Item3 is the on_request_failure result. Only failures reach the prompt, and the prompt
        // is raised on the UI dispatcher.
        var failureResponses = observableResponse
            .Where(response => response.Item3)
            .ObserveOnUIDispatcher()
            .Do(response => {
                var (title, message, promptType) = ParseErrorMessageFrom(
                    response.status,
                    command,
                    translations,
                    response.errorParameters);

                // An all-default tuple from ParseErrorMessageFrom means no prompt. promptType is 0
                // compares the enum with zero.
                if (title is null && message is null && promptType is 0) {
                    return;
                }

                _promptsService.PromptAndOpen(new Prompt(title,
                    message,
                    promptType,
                    PromptOptionSet.Ok,
                    PromptOption.Ok));
            })
            .Select(_ => Unit.Default);

        // Runs for both success and failure, so the history always gets a Queued or Failed entry
        // unless one with this nanoId is already there.
        var storeOperationStatus = observableResponse
            .Update(this, ((TStatus status, string nanoId, bool, IReadOnlyCollection<string> errorParameters) response, ServiceSideOperationsHistory history) => {
                var appReports = history.Ensure(command.App);
                // Remove 'Requesting' operation report
                var requestingReport = appReports.SingleOrDefault(r =>
                    r.Id == ServiceSideOperationReport.RequestingId);
                // The placeholder is removed before the duplicate check. A response whose nanoId
                // already exists still clears the Requesting report.
                if (requestingReport != null) {
                    appReports.Remove(requestingReport);
                }
                // Do not insert if already exits
                if (appReports.Any(r => r.Id == response.nanoId)) return;
                // A failure status is recorded as Failed, anything else as Queued. The error
                // parameters are stored alongside the report.
                var operationReport = new ServiceSideOperationReport {
                    Id = response.nanoId,
                    Name = command.App,
                    Status = response.Item3
                        ? ServiceSideOperationStatus.Failed
                        : ServiceSideOperationStatus.Queued,
                    Percentage = 0,
                    Context = command.Context,
                    Channel = command.Channel,
                    Version = command.Version,
                    CommercialVersion = command.CommercialVersion,
                    RelatedApps = command.RelatedApps,
                    ErrorParameters = response.errorParameters
                };
                // Insert inside report list
                appReports.Add(operationReport);
                // update history
                history.UpdateOrInsert(operationReport.Name, appReports);
            });

        // Both branches subscribe to the same replayed response, so the service is called once per
        // command.
        return Observable.Merge(
            failureResponses,
            storeOperationStatus
        );
    }

    /// <summary>
    /// Return true when the status must be prompted and stored as Failed. Return false when the
    /// operation is queued.
    /// </summary>
    protected abstract bool on_request_failure(TStatus requestStatus);

    protected abstract Task<(TStatus status, string nanoId, IReadOnlyCollection<string> errorParameters)>
        ExecuteOperation(TCommand command);

    protected abstract (string title, string message, PromptType promptType) ParseErrorMessageFrom(
        TStatus requestStatus,
        TCommand command,
        Translations translations,
        IReadOnlyCollection<string> errorParameters);

    protected ServiceSideOperationCommandHandler(
        IInTouchClientFactory client,
        IPromptsManager promptsService) {
        _promptsService = promptsService;
        // The installation client is generated once per handler and reused for every command.
        this.Client = client.GenerateInstallationClient();
    }
}
