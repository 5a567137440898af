/*
 * Starts and stops one background update state machine, and does so only when the options are
 * service options. A semaphore with a single slot serializes start and stop, so the machine, its
 * task and its cancellation source are created, cancelled and cleared together. StopUpdates
 * cancels the token, awaits the task and then resets all three to null. A later StartUpdates can
 * then build a fresh machine.
 */
using InTouch.Configurations;
using InTouch.Configurations.Host;
using InTouch.Configurations.Host.Service;
using InTouch.Workflows.StateMachine;

namespace InTouch.Workflows.Services.Update;

public class AutomaticUpdatesManager : IAutomaticUpdatesManager
{
    private readonly IStateMachineFactory _stateMachineFactory;
    private readonly InTouchOptions _opts;

    private IStateMachineFor<UpdateStatus> UpdateMachine { get; set; }
    private Task<StateMachineExecutionResult<UpdateStatus>> UpdateTask { get; set; }
    private CancellationTokenSource Cancellation { get; set; }

    /// <summary>
    /// Binary semaphore (initial and maximum count 1) that StopUpdates can hold across its await,
    /// where a lock statement is not allowed.
    /// </summary>
    private Semaphore OnOffSemaphore { get; }

    public void StartUpdates()
    {
        var isService = _opts is ServiceOptions;
        if (!isService)
            return;
        try
        {
            OnOffSemaphore.WaitOne();

            if (IsMachineRunning)
                return;

            Cancellation = new CancellationTokenSource();
            UpdateMachine = _stateMachineFactory.CreateUpdateMachine(Cancellation);
            UpdateTask = UpdateMachine.ProgressUntilCompletion(Cancellation.Token);
        }
        finally
        {
            OnOffSemaphore.Release();
        }
    }

    public async Task StopUpdates()
    {
        var isService = _opts is ServiceOptions;
        if (!isService)
            return;
        try
        {
            OnOffSemaphore.WaitOne();

            if (!IsMachineRunning)
                return;

            Cancellation.Cancel();
            try
            {
                await UpdateTask;
            }
            catch (TaskCanceledException)
            {
                // Expected
            }

            ResetUpdateMachine();
        }
        finally
        {
            OnOffSemaphore.Release();
        }
    }

    public AutomaticUpdatesManager(IStateMachineFactory stateMachineFactory, InTouchOptions opts)
    {
        _stateMachineFactory = stateMachineFactory;
        _opts = opts;
        OnOffSemaphore = new Semaphore(1, 1);

        ResetUpdateMachine();
    }
    private void ResetUpdateMachine()
    {
        UpdateMachine = null;
        UpdateTask = null;
        Cancellation = null;
    }

    /// <summary>
    /// True while any of the three is set; StartUpdates assigns them together and
    /// ResetUpdateMachine clears them together.
    /// </summary>
    private bool IsMachineRunning
        => UpdateMachine != null
           || UpdateTask != null
           || Cancellation != null;
}
