/*
 * Turns operation lifecycle events into broadcast IPC messages and keeps each app's last failure
 * in the operations repository. A start clears the stored failure, a failure stores one, and a
 * success leaves it untouched. Completion and the LocalPackage step (outside product removal) also
 * send an UpdateLibraryCommand through the flow without waiting for it. Each handler first
 * rebuilds an App DTO from the payload's manifest.
 */
namespace InTouch.Workflows.MediatR.EventHandlers;

using DataServicesClient.DTOs.Manifests;
using Events;
using Events.Generated;
using Flow.Library.Commands;
using IPC.DTOs.OperationEvents;
using IPC.Common;
using IPC.Publisher.Abstractions;
using InTouch.MediatR.Definitions;
using DTO;
using Domain;
using Resource = InTouch.DTO.Resource;
using System.Reactive.Concurrency;
using Sqlite.Extensions;
using Sqlite.Repositories.Operations;
using StateMachine;
using global::Flow.Reactive;
using System.Reactive.Linq;

public class OperationsReporter : IEventHandler<OperationStartedEvent>, IEventHandler<StateTransitionStarted>,
    IEventHandler<OperationSuccessEvent>, IEventHandler<Events.OperationFailedEvent>
{
    private readonly IMessagePublisher _reporter;
    private readonly IFlow _flow;
    private readonly IOperationsRepository _operationsRepository;

    public OperationsReporter(IMessagePublisherFactory reporterFactory, IFlow flow, IOperationsRepository operationsRepository)
    {
        _flow = flow;
        _operationsRepository = operationsRepository;
        _reporter = reporterFactory.GetOrCreateMessagePublisher(Broadcast.HostName);
    }

    public async Task Handle(OperationStartedEvent notification, CancellationToken cancellationToken)
    {
        var app = GenerateAppFromManifest(notification.Payload.Manifest);
        // Clears any earlier failure for this app before announcing the start, so a retry does not
        // still show the old failure.
        await _operationsRepository.ClearFailure(app.Name);
        await _reporter.PublishAsync(new OperationStarted(app, notification.Payload.Context, notification.Payload.Id));
    }

    public async Task Handle(StateTransitionStarted notification, CancellationToken cancellationToken)
    {
        var app = GenerateAppFromManifest(notification.Payload.Manifest);
        await _reporter.PublishAsync(new OperationStepProgressStarted(app, notification.CurrentStepId,
            notification.CurrentStep, notification.TotalSteps, notification.Payload.Context,
            notification.Payload.Id));

        // Product removal is excluded; for other contexts the library refresh is triggered once
        // the LocalPackage step begins.
        if (notification.Payload.Context != OperationContext.ProductRemoval &&
            notification.CurrentStepId == OperationStepsEnum.LocalPackage)
        {
            // fire and forget on purpose
            _flow.Send(new UpdateLibraryCommand()).ObserveOn(Scheduler.Default).Subscribe(_ => { }, _ => { });
        }
    }

    public async Task Handle(Events.OperationFailedEvent notification, CancellationToken cancellationToken)
    {
        var app = GenerateAppFromManifest(notification.Payload.Manifest);
        // The repository stores an operation type, so the payload's context is converted before
        // the write.
        var operationType = notification.Payload.Context.ConvertToOperationType();
        // The exit code is stored as its string form; the row is keyed by app name along with
        // channel and version.
        await _operationsRepository.AddOrUpdateFailure(app.Name, notification.Payload.Manifest.Channel,
            notification.Payload.Manifest.FullVersionName, operationType, notification.ExitCode.ToString(), notification.ErrorParameters);
        
        // Published only after the failure row is written; if the write throws, no completion
        // message goes out.
        await _reporter.PublishAsync(new OperationCompleted(app, notification.Payload.Context, notification.Payload.Id, OperationState.Failed, notification.ExitCode, notification.ErrorParameters));
        
        // fire and forget on purpose
        _flow.Send(new UpdateLibraryCommand()).ObserveOn(Scheduler.Default).Subscribe(_ => { }, _ => { });
    }

    public async Task Handle(OperationSuccessEvent notification, CancellationToken cancellationToken)
    {
        var app = GenerateAppFromManifest(notification.Payload.Manifest);
        
        // Success messages carry the Success exit code and no error parameters.
        await _reporter.PublishAsync(new OperationCompleted(app, notification.Payload.Context, notification.Payload.Id, OperationState.Success, OperationExitCodeEnum.Success));

        // fire and forget on purpose
        _flow.Send(new UpdateLibraryCommand()).ObserveOn(Scheduler.Default).Subscribe(_ => { }, _ => { });
    }

    /// <summary>
    /// Copies the manifest into the App DTO: related apps become AppInfo entries using their
    /// FullVersionName(), and resources keep only Content and Name; a null RelatedApps or Resources
    /// would make Select throw.
    /// </summary>
    private static App GenerateAppFromManifest(Manifest manifest)
    {
        return new App(manifest.Name, manifest.FullVersionName, manifest.Channel,
            manifest.CommercialVersion, manifest.SalesForceProductVersion, manifest.Type, manifest.ExecutablePath,
            manifest.RelatedApps.Select(o => new AppInfo(o.Name, o.FullVersionName(), o.Channel)).ToArray(),
            manifest.Resources.Select(r => new Resource { Content = r.Content, Name = r.Name }).ToArray());
    }
}
