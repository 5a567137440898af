/*
 * Builds the internal RunningOperationsManager by reflection, with a mediator, a repository and a
 * healing manager written in this file. The tests check that ended or cancelled operations are
 * removed and healing is re-enabled. They also check that a second operation for an app still in
 * setup is refused, and that many concurrent runs leave nothing running. The mediator answers
 * AppWorkflowCommand with its Work delegate and UseCachingEnabledQuery with its Caching task. This
 * lets each test decide when an operation's setup and work finish.
 */
using InTouch.DataServicesClient.DTOs.Manifests;
using InTouch.Domain;
using InTouch.IPC.DTOs.OperationEvents;
using InTouch.Sqlite.MediatR.Queries;
using InTouch.Sqlite.Repositories.Operations;
using InTouch.Workflows.DependencyInjection;
using InTouch.Workflows.MediatR.Commands;
using InTouch.Workflows.Services.Configurations;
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
        // CanHeal starts false and changes only through CanHealSystem, so a true value later shows
        // the manager itself allowed healing again.
        var healing = new HealingManager();
        var manager = Create(new Mediator(), healing);
        var command = Command("QuickDemo");

        // On a scheduler that runs each task where it is started, the operation ends before
        // RunOperation returns.
        await Task.Factory.StartNew(() => manager.RunOperation(command), CancellationToken.None, TaskCreationOptions.None, new InlineScheduler()).Unwrap();

        // Nothing is reported running once the inline run has returned; the completed operation
        // was already cleaned up.
        Assert.False(manager.AnyOperationRunning());
        Assert.True(healing.CanHeal);
    }

    [Fact]
    public async Task An_operation_cancelled_through_CancelOperation_is_reported_as_cancelled_and_healing_allowed_again()
    {
        var healing = new HealingManager();
        // This work never ends on its own. Only cancellation of the token passed to Send finishes
        // it, as a cancelled task.
        var mediator = new Mediator { Work = async token => { await Task.Delay(Timeout.Infinite, token); return null; } };
        var manager = Create(mediator, healing);
        var command = Command("CancelDemo");
        var descriptor = await manager.RunOperation(command);

        // Operations are cancelled by the string form of the Guid that Command put in the payload.
        manager.CancelOperation(command.Payload.Id.ToString());
        // WhenAny waits for RunningTask to end without rethrowing its cancellation.
        await Task.WhenAny(descriptor.RunningTask);

        Assert.True(healing.CanHeal);
        Assert.Contains(mediator.Published, e => e is InTouch.Workflows.MediatR.Events.OperationFailedEvent { ExitCode: InTouch.DTO.OperationExitCodeEnum.Canceled });
    }

    [Fact]
    public async Task A_second_operation_for_an_app_still_being_set_up_is_rejected()
    {
        // setup holds the caching query unanswered, keeping the first operation in setup. work
        // keeps that operation's workflow open, so it cannot end before the second call.
        var setup = new TaskCompletionSource<bool>();
        var work = new TaskCompletionSource<OperationResult>();
        var manager = Create(new Mediator { Caching = setup.Task, Work = _ => work.Task }, new HealingManager());

        // Neither call is awaited, so the second starts for the same app while the first still
        // waits on setup.
        var first = manager.RunOperation(Command("TwiceDemo"));
        var second = manager.RunOperation(Command("TwiceDemo"));
        setup.SetResult(false);
        await first;

        // The refusal comes back through the second call's task, so it is seen only when that task
        // is awaited.
        await Assert.ThrowsAsync<InvalidOperationException>(() => second);
        // Completing the work lets the first operation end instead of staying open after the test.
        work.SetResult(new OperationResult(InTouch.DTO.OperationExitCodeEnum.Success));
    }

    [Fact]
    public async Task Operations_ending_on_their_own_threads_while_others_start_and_query_are_all_cleaned_up()
    {
        var manager = Create(new Mediator(), new HealingManager());

        // 200 thread-pool tasks each run an operation under a distinct name and query dependents
        // while other operations finish. The default work completes at once, so operations end on
        // whichever thread picks them up.
        await Task.WhenAll(Enumerable.Range(0, 200).Select(i => Task.Run(async () =>
        {
            var descriptor = await manager.RunOperation(Command("RaceDemo" + i));
            manager.GetOperationsThatDependsOn("RaceDemo");
            await descriptor.RunningTask;
        })));

        Assert.False(manager.AnyOperationRunning());
    }

    [Fact]
    public void The_healing_loader_interface_resolves_to_the_provider_singleton()
    {
        // The container is configured only by WorkflowsRegistry; Assert.Same shows both interfaces
        // resolve to one instance.
        var container = new global::StructureMap.Container(new WorkflowsRegistry());

        Assert.Same(container.GetInstance<IHealingConfigurationsProvider>(), container.GetInstance<IHealingConfigurationsLoader>());
    }

    /// <summary>
    /// The type is looked up by full name in the assembly that declares IManageRunningOperations.
    /// Activator matches the four arguments to its constructor in this order; if the name is not
    /// found, GetType returns null and CreateInstance throws.
    /// </summary>
    private static IManageRunningOperations Create(IMediator mediator, IHealingManager healing) =>
        (IManageRunningOperations)Activator.CreateInstance(typeof(IManageRunningOperations).Assembly.GetType("InTouch.Workflows.Services.OperationManager.RunningOperationsManager"),
            mediator, new OperationsRepository(), Velnonor.Logging.Log.For("InTouch.Service.Tests"), healing);

    /// <summary>
    /// Each command gets a new Guid and its own CancellationTokenSource, so operations never share
    /// an id or a token.
    /// </summary>
    private static InstallCommand Command(string app) =>
        new(new Manifest { Name = app }, InTouch.DTO.OperationContext.Install, Guid.NewGuid(), new CancellationTokenSource(), false);

    /// <summary>
    /// Runs each task synchronously on the thread that starts or queues it. Nothing is ever left
    /// queued, so GetScheduledTasks is empty.
    /// </summary>
    private sealed class InlineScheduler : TaskScheduler
    {
        protected override void QueueTask(Task task) => TryExecuteTask(task);
        protected override bool TryExecuteTaskInline(Task task, bool taskWasPreviouslyQueued) => TryExecuteTask(task);
        protected override IEnumerable<Task> GetScheduledTasks() => [];
    }

    private sealed class Mediator : IMediator
    {
        /// <summary>
        /// By default the work succeeds immediately, so an operation ends as soon as it is sent.
        /// </summary>
        public Func<CancellationToken, Task<OperationResult>> Work { get; init; } = _ => Task.FromResult(new OperationResult(InTouch.DTO.OperationExitCodeEnum.Success));
        public Task<bool> Caching { get; init; } = Task.FromResult(false);
        public List<object> Published { get; } = [];

        /// <summary>
        /// The cast through object is needed because TResponse is generic. It succeeds only when
        /// the caller asks for OperationResult from AppWorkflowCommand and bool from the caching
        /// query; other requests get default.
        /// </summary>
        public Task<TResponse> Send<TResponse>(IRequest<TResponse> request, CancellationToken cancellationToken = default) => request switch
        {
            AppWorkflowCommand => (Task<TResponse>)(object)Work(cancellationToken),
            UseCachingEnabledQuery => (Task<TResponse>)(object)Caching,
            _ => Task.FromResult<TResponse>(default)
        };
        public Task Send<TRequest>(TRequest request, CancellationToken cancellationToken = default) where TRequest : IRequest => Task.CompletedTask;
        public Task<object> Send(object request, CancellationToken cancellationToken = default) => Task.FromResult<object>(null);
        public IAsyncEnumerable<TResponse> CreateStream<TResponse>(IStreamRequest<TResponse> request, CancellationToken cancellationToken = default) => throw new NotSupportedException();
        public IAsyncEnumerable<object> CreateStream(object request, CancellationToken cancellationToken = default) => throw new NotSupportedException();
        public Task Publish(object notification, CancellationToken cancellationToken = default) => Task.CompletedTask;
        public Task Publish<TNotification>(TNotification notification, CancellationToken cancellationToken = default) where TNotification : INotification
        {
            // Locked because operations running in parallel may publish from several threads at
            // once.
            lock (Published) Published.Add(notification);
            return Task.CompletedTask;
        }
    }

    private sealed class OperationsRepository : IOperationsRepository
    {
        public Task Log(string guid, string app, string version, string channel, string cache, OperationType type) => Task.CompletedTask;
        public Task ClearFailure(string app) => Task.CompletedTask;
        public Task AddOrUpdateFailure(string app, string channel, string version, OperationType type, string code, IReadOnlyCollection<string> parameters) => Task.CompletedTask;
    }

    /// <summary>
    /// Only CanHealSystem is given behaviour here; launching healing throws and no heal is ever
    /// reported running.
    /// </summary>
    private sealed class HealingManager : IHealingManager
    {
        public bool CanHeal { get; private set; }
        public Task<SystemHealingStatus> LaunchSystemHealing(bool disableUpgradeMode = false) => throw new NotSupportedException();
        public bool IsHealRunning => false;
        public bool CanHealSystem { set => CanHeal = value; }
    }
}
