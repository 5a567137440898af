/*
 * Tracks running app workflow operations in a dictionary keyed by operation id, each entry a list
 * of descriptors that share that id, and answers which apps are busy or depended on. RunOperation
 * validates, prepares and registers an operation under a semaphore, then starts it on a
 * long-running task. The task's continuation, FinishOperation, removes the descriptor, publishes
 * the end event and allows healing again once nothing is running. Because that continuation runs
 * on another thread, every access to the dictionary locks it.
 */
using InTouch.Conventions;
using InTouch.Domain;
using InTouch.DTO;
using InTouch.IPC.DTOs.OperationEvents;
using InTouch.Logging;
using InTouch.Sqlite.Extensions;
using InTouch.Sqlite.MediatR.Queries;
using InTouch.Sqlite.Repositories.Operations;
using InTouch.Workflows.MediatR;
using InTouch.Workflows.MediatR.Commands;
using InTouch.Workflows.MediatR.Events.Generated;
using InTouch.Workflows.MediatR.Queries;
using OperationFailedEvent = InTouch.Workflows.MediatR.Events.OperationFailedEvent;

using Velnonor.Logging;
using MediatR;


namespace InTouch.Workflows.Services.OperationManager;

internal class RunningOperationsManager : IManageRunningOperations
{
  private readonly IMediator _mediatR;
  private readonly IOperationsRepository _operationsRepository;
  private readonly ILogger _logger;
  private readonly IHealingManager _healingManager;
  /// <summary>
  /// Keyed by operation id as a string; descriptors under one key must share a cancellation, which
  /// AddOrUpdateOperation enforces.
  /// </summary>
  private IDictionary<string, List<OperationDescriptor>> RunningOperations { get; }
  /// <summary>
  /// Held from the validation to the descriptor being added, so two operations for one app cannot
  /// both pass the already-running check.
  /// </summary>
  private readonly SemaphoreSlim _runOperationSemaphore = new(1, 1);


  /// <summary>
  /// Manifest names are compared ignoring case; with nothing running this returns true.
  /// </summary>
  public bool CanExecuteOperationFor(string app)
  {
    lock (RunningOperations)
      return RunningOperations.All(kvp => kvp.Value.All(value => !value.Command.Payload.Manifest.Name.Equals(app, StringComparison.InvariantCultureIgnoreCase)));
  }

  public bool AnyOperationRunningFor(string app)
  {
    lock (RunningOperations)
      return RunningOperations.Any(kvp => kvp.Value.Any(value => value.Command.Payload.Manifest.Name.Equals(app, StringComparison.InvariantCultureIgnoreCase)));
  }

  public bool AnyOperationRunning()
  {
    lock (RunningOperations)
      return RunningOperations.Any();
  }

  public bool ExistsAnyOperationThatDependsOn(string app)
  {
    lock (RunningOperations)
      return RunningOperations.Any(kvp => kvp.Value.Any(value => value.Command.Payload.Manifest.RelatedApps.Any(ra => ra.Name.Equals(app, StringComparison.InvariantCultureIgnoreCase))));
  }

  public IList<string> GetOperationsThatDependsOn(string app)
  {
    lock (RunningOperations)
      return (from operationKvp in RunningOperations
          from operation in operationKvp.Value
          where operation.Command.Payload.Manifest.RelatedApps.Any(ra => ra.Name.Equals(app, StringComparison.InvariantCultureIgnoreCase))
          select operation.Command.Payload.Manifest.Name)
        .Distinct()
        .Select(x => x)
        .ToList();
  }

  /// <summary>
  /// Start comes after AddOrUpdateOperation, so FinishOperation always finds the descriptor; the
  /// caller gets the descriptor without waiting for the operation to end.
  /// </summary>
  public async Task<OperationDescriptor> RunOperation(AppWorkflowCommand command)
  {
    await _runOperationSemaphore.WaitAsync();
    try
    {
      ValidateOperationExecution(command);
      var runningOperation = await ExecuteOperation(command);
      var descriptor = AddOrUpdateOperation(command, runningOperation);
      runningOperation.Start();
      return descriptor;
    }
    finally
    {
      _runOperationSemaphore.Release();
    }
  }
  
  /// <summary>
  /// An unknown id throws from the dictionary indexer. Cancelling the first descriptor's source
  /// covers the whole group, since all descriptors for an id share it; cleanup still happens in
  /// FinishOperation.
  /// </summary>
  public OperationDescriptor CancelOperation(string operationId)
  {
    List<OperationDescriptor> operation;
    lock (RunningOperations)
      operation = RunningOperations[operationId];
    if (operation.First().Command.Payload.Cancellation == null)
    {
      throw new InvalidOperationException("Cannot cancel this operation");
    }
    operation.First().Command.Payload.Cancellation.Cancel();
    return operation.First();
  }

  /// <summary>
  /// Throws when no descriptor or more than one matches the app.
  /// </summary>
  public OperationDescriptor GetOperationDescriptorFor(string app) =>
    GetAppDescriptor(app).operation;

  public RunningOperationsManager(
    IMediator mediatR, 
    IOperationsRepository operationsRepository, 
    ILogger logger, 
    IHealingManager healingManager)
  {
    _mediatR = mediatR;
    _operationsRepository = operationsRepository;
    _logger = logger;
    _healingManager = healingManager;
    RunningOperations = new Dictionary<string, List<OperationDescriptor>>();
  }
  
  private void ValidateOperationExecution(AppWorkflowCommand command)
  {
    if (_healingManager.IsHealRunning && !command.Payload.CanExecuteWhileSystemIsHealing)
      throw new InvalidOperationException("System heal currently running");

    if (!CanExecuteOperationFor(command.Payload.Manifest.Name))
      throw new InvalidOperationException("Command already running for " + command.Payload.Manifest.Name);
  }
  
  /// <summary>
  /// Everything before the task is created runs at once: healing is disabled, caching is resolved,
  /// the operation is logged and its start is published.
  /// </summary>
  private async Task<Task<OperationResult>> ExecuteOperation(AppWorkflowCommand command)
  {
    _healingManager.CanHealSystem = false;
    await EnableCachingIfNeeded(command);
    await RegisterLogOfOperation(command);
    await AnnounceOperationStart(command.Payload);

    // The whole MediatR send runs on a dedicated long-running thread. FinishOperation is chained
    // to it, so cleanup and the end event happen on every completion path. The task starts only
    // once RunOperation has added its descriptor, so the cleanup always finds it.
    return new Task<OperationResult>(() =>
    {
      // Both .Result calls block the long-running thread until FinishOperation is done, and an
      // error from it faults the outer task. Without a payload cancellation, a token that is never
      // cancelled is used.
      return _mediatR.Send(command, command.Payload.Cancellation?.Token ?? new CancellationTokenSource().Token)
        .ContinueWith(self => FinishOperation(self, command.Payload.Manifest.Name, command.Payload.Id.ToString()).Result).Result;
    }, TaskCreationOptions.LongRunning);
  }

  private async Task EnableCachingIfNeeded(AppWorkflowCommand command)
  {
    // The default folder is used only when caching is enabled and no cache was given; an explicit
    // cache is kept.
    var isCachingEnabled = await _mediatR.Send(new UseCachingEnabledQuery(), command.Payload.Cancellation?.Token ?? new CancellationTokenSource().Token);
    if (string.IsNullOrEmpty(command.Payload.Cache) && isCachingEnabled)
      command.Payload.Cache = InTouchEnvironment.CacheDefaultFolder.FullName;
  }

  private async Task RegisterLogOfOperation(AppWorkflowCommand command)
  {
    var manifest = command.Payload.Manifest;
    var operationId = command.Payload.Id.ToString();
    var operationType = command.Payload.Context.ConvertToOperationType();
    await _operationsRepository.Log(operationId, manifest.Name, manifest.FullVersionName, manifest.Channel, command.Payload.Cache, operationType);
  }
  
  private async Task AnnounceOperationStart(WorkflowPayload payload) =>
    await _mediatR.Publish(new OperationStartedEvent(payload));

  /// <summary>
  /// Awaiting the task rethrows its error so it can be logged; the finally runs on success, failure
  /// and cancellation alike.
  /// </summary>
  private async Task<OperationResult> FinishOperation(Task<OperationResult> runningTask, string app, string operationId)
  {
    try
    {
      return await runningTask;
    }
    catch (Exception ex)
    {
      LogFormatters.LogServiceError(_logger, $"Unexpected error bubbled up during operation {operationId} of {app}", nameof(RunningOperationsManager), ex);
      throw;
    }
    finally
    {
      // Looking up by app and then checking the id keeps this from purging a descriptor that
      // belongs to another operation.
      if (TryGetDescriptor(app, operationId, out var operation))
      {
        PurgeOperationFromDescriptor(operation.id, operation.descriptor);
        await AnnounceOperationEnd(operation.descriptor.Command.Payload, runningTask);
      }

      // Recomputed after the purge, so healing is allowed again only when the dictionary is empty.
      _healingManager.CanHealSystem = !AnyOperationRunning();
    }
  }

  private bool TryGetDescriptor(string app, string operationId, out (string id, OperationDescriptor descriptor) operation)
  {
    operation = GetAppDescriptor(app);

    if (operation.id == operationId)
      return true;

    LogFormatters.LogServiceWarn(_logger, $"Incorrect operation descriptor for {app}, expected {operationId} but got {operation.id}", nameof(RunningOperationsManager));
    return false;
  }

  /// <summary>
  /// The key is dropped with its last descriptor, so AnyOperationRunning never sees an empty list.
  /// </summary>
  private void PurgeOperationFromDescriptor(string id, OperationDescriptor descriptor)
  {
    lock (RunningOperations)
      if (RunningOperations[id].Count == 1)
        RunningOperations.Remove(id);
      else
        RunningOperations[id].Remove(descriptor);
  }

  private async Task AnnounceOperationEnd(WorkflowPayload payload, Task<OperationResult> operationEndedTask)
  {
    // Success means the task ran to completion and returned exit code 0. Anything else is
    // published as a failure.
    if (operationEndedTask is { IsCompletedSuccessfully: true, Result.ExitCode: 0 })
      await _mediatR.Publish(new OperationSuccessEvent(payload));
    else
    {
      // A faulted or cancelled task has no result to read. It is reported as UnhandledException or
      // Canceled with no error parameters.
      var exitCode = operationEndedTask.IsFaulted ? OperationExitCodeEnum.UnhandledException : operationEndedTask.IsCanceled ? OperationExitCodeEnum.Canceled : operationEndedTask.Result.ExitCode;
      await _mediatR.Publish(
        new OperationFailedEvent(payload, exitCode, operationEndedTask.IsCompletedSuccessfully ? operationEndedTask.Result?.ErrorParameters : null));
    }
  }
  /// <summary>
  /// Flattens all descriptors with their keys and keeps the one whose manifest name matches
  /// ignoring case; Single throws on none or several, and ValidateOperationExecution normally keeps
  /// it to one per app.
  /// </summary>
  private (string key, OperationDescriptor operation) GetAppDescriptor(string app)
  {
    lock (RunningOperations)
      return RunningOperations
        .SelectMany(operationKvp => operationKvp.Value, (operationKvp, operation) => new { operationKvp, operation })
        .Where(a => a.operation.Command.Payload.Manifest.Name.Equals(app, StringComparison.InvariantCultureIgnoreCase))
        .Select(a => (a.operationKvp.Key, a.operation)) //extract key, operation
        .Single();
  }
  
  /// <summary>
  /// A second descriptor under an existing id joins that list only if it carries the same
  /// Cancellation object.
  /// </summary>
  private OperationDescriptor AddOrUpdateOperation(AppWorkflowCommand command, Task<OperationResult> task)
  {
    var descriptor = new OperationDescriptor(command, task);

    lock (RunningOperations)
      if (RunningOperations.TryGetValue(command.Payload.Id.ToString(), out var operation))
      {
        if (operation.First().Command.Payload.Cancellation != descriptor.Command.Payload.Cancellation)
          throw new InvalidOperationException("Tasks with the same Operation Id must share ParentCancellation");
        operation.Add(descriptor);
      }
      else
        RunningOperations.Add(command.Payload.Id.ToString(),
          new List<OperationDescriptor>
          {
            descriptor
          });
    return descriptor;
  }
}
