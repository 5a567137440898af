/*
 * Simulates progress for work of known duration. A timer fires every publish interval and adds
 * that interval to an elapsed total, which is capped at the expected time. Each tick raises Tick
 * with elapsed and expected milliseconds. The timer stops itself once the expected time is
 * reached.
 */
namespace InTouch.Bootstrap.Services.Tasks.Progress;

internal class TimeElapsedEventHandlerArgs
  {
    public int ElapsedMs { get; }
    public int TotalExpectedMs { get; }

    public TimeElapsedEventHandlerArgs(int elapsedMs, int totalExpectedMs)
    {
      ElapsedMs = elapsedMs;
      TotalExpectedMs = totalExpectedMs;
    }
  }

internal class ExpectedTimeProgress : IProgressReporter
  {
    private readonly int _expectedTimeInMs;
    private readonly int _publishIntervalInMs;
    private int _elapsedMs;
    private Timer _timer;

    public event TimeElapsedEventHandler Tick;

    internal ExpectedTimeProgress(int expectedTimeInMs, int publishIntervalInMs = 1000)
    {
      // An interval equal to the expected time is allowed and gives a single tick reporting
      // completion.
      if (publishIntervalInMs > expectedTimeInMs)
      {
        throw new ArgumentOutOfRangeException(nameof (publishIntervalInMs), "publishIntervalInMs interval should be shorter than the expected time");
      }

      _expectedTimeInMs = expectedTimeInMs;
      _publishIntervalInMs = publishIntervalInMs;
    }

    public void StartProgress()
    {
      // Due time is zero, so the first callback runs at once and already reports one interval
      // elapsed, not zero.
      _timer = new Timer(OnTick, null, 0, _publishIntervalInMs);
    }

    public void EndProgress()
    {
      // The timer is not disposed; its next callback is pushed out by int.MaxValue milliseconds.
      // Calling this before StartProgress does nothing.
      _timer?.Change(int.MaxValue, int.MaxValue);
    }

    private void OnTick(object state)
    {
      // Example with 2500 ms expected and a 1000 ms interval: ticks report 1000, 2000, then 3000
      // clamped to 2500, and the timer is stopped during that third tick.
      if (_elapsedMs <= _expectedTimeInMs)
      {
        _elapsedMs += _publishIntervalInMs;
      }

      if (_elapsedMs >= _expectedTimeInMs)
      {
        EndProgress();
      }

      if (_elapsedMs > _expectedTimeInMs)
      {
        _elapsedMs = _expectedTimeInMs;
      }

      RaiseProgress();
    }

    private void RaiseProgress()
    {
      Tick?.Invoke(this, new TimeElapsedEventHandlerArgs(_elapsedMs, _expectedTimeInMs));
    }
  }
