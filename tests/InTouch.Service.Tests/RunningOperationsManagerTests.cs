using InTouch.DataServicesClient.DTOs.Manifests;
using InTouch.Domain;
using InTouch.IPC.DTOs.OperationEvents;
using InTouch.Sqlite.Repositories.Operations;
using InTouch.Workflows.MediatR.Commands;
using InTouch.Workflows.Services.OperationManager;
using MediatR;

namespace InTouch.Service.Tests;

/// <summary>
/// The workflows' running-operations manager (the singleton the workflows register), with a
/// mediator whose operations end as soon as they are sent.
/// </summary>
public class RunningOperationsManagerTests
{
    [Fact]
    public async Task An_operation_that_ends_at_once_is_cleaned_up_and_healing_allowed_again()
    {
        var healing = new HealingManager();
        var type = typeof(IManageRunningOperations).Assembly.GetType("InTouch.Workflows.Services.OperationManager.RunningOperationsManager");
        var manager = (IManageRunningOperations)Activator.CreateInstance(type, new Mediator(), new OperationsRepository(), Velnonor.Logging.Log.For("InTouch.Service.Tests"), healing);
        var command = new InstallCommand(new Manifest { Name = "QuickDemo" }, InTouch.DTO.OperationContext.Install, Guid.NewGuid(), new CancellationTokenSource(), false);

        // On a scheduler that runs each task where it is started, the operation ends before
        // RunOperation returns.
        await Task.Factory.StartNew(() => manager.RunOperation(command), CancellationToken.None, TaskCreationOptions.None, new InlineScheduler()).Unwrap();

        Assert.False(manager.AnyOperationRunning());
        Assert.True(healing.CanHeal);
    }

    private sealed class InlineScheduler : TaskScheduler
    {
        protected override void QueueTask(Task task) => TryExecuteTask(task);
        protected override bool TryExecuteTaskInline(Task task, bool taskWasPreviouslyQueued) => TryExecuteTask(task);
        protected override IEnumerable<Task> GetScheduledTasks() => [];
    }

    private sealed class Mediator : IMediator
    {
        public Task<TResponse> Send<TResponse>(IRequest<TResponse> request, CancellationToken cancellationToken = default) =>
            Task.FromResult(request is AppWorkflowCommand ? (TResponse)(object)new OperationResult(InTouch.DTO.OperationExitCodeEnum.Success) : default);
        public Task Send<TRequest>(TRequest request, CancellationToken cancellationToken = default) where TRequest : IRequest => Task.CompletedTask;
        public Task<object> Send(object request, CancellationToken cancellationToken = default) => Task.FromResult<object>(null);
        public IAsyncEnumerable<TResponse> CreateStream<TResponse>(IStreamRequest<TResponse> request, CancellationToken cancellationToken = default) => throw new NotSupportedException();
        public IAsyncEnumerable<object> CreateStream(object request, CancellationToken cancellationToken = default) => throw new NotSupportedException();
        public Task Publish(object notification, CancellationToken cancellationToken = default) => Task.CompletedTask;
        public Task Publish<TNotification>(TNotification notification, CancellationToken cancellationToken = default) where TNotification : INotification => Task.CompletedTask;
    }

    private sealed class OperationsRepository : IOperationsRepository
    {
        public Task Log(string guid, string app, string version, string channel, string cache, OperationType type) => Task.CompletedTask;
        public Task ClearFailure(string app) => Task.CompletedTask;
        public Task AddOrUpdateFailure(string app, string channel, string version, OperationType type, string code, IReadOnlyCollection<string> parameters) => Task.CompletedTask;
    }

    private sealed class HealingManager : IHealingManager
    {
        public bool CanHeal { get; private set; }
        public Task<SystemHealingStatus> LaunchSystemHealing(bool disableUpgradeMode = false) => throw new NotSupportedException();
        public bool IsHealRunning => false;
        public bool CanHealSystem { set => CanHeal = value; }
    }
}
