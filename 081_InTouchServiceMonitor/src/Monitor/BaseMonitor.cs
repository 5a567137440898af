/*
 * Shared base for monitors. A subclass assigns Availability in its constructor, and every value it
 * emits is pushed into a BehaviorSubject exposed as IsAvailable, so a new subscriber gets the
 * latest value at once. The subject is created on first use, usually when Availability is set, and
 * is seeded from the subclass's InitialAvailabilityState override.
 */
using System.Diagnostics.CodeAnalysis;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;

namespace InTouch.ServiceMonitor.Monitor;

[SuppressMessage("ReSharper", "VirtualMemberCallInConstructor")]
public abstract class BaseMonitor : IMonitor
{
    private BehaviorSubject<bool>? _lazyReporter;
    private CompositeDisposable? _lazySubscriptions;
    private IObservable<bool>? _availability;

    public abstract MonitorSource Source { get; }
    protected abstract bool InitialAvailabilityState { get; }

    private BehaviorSubject<bool> Reporter => _lazyReporter
        ??= new BehaviorSubject<bool>(InitialAvailabilityState);

    public IObservable<bool> IsAvailable => Reporter;
    protected CompositeDisposable Subscriptions => _lazySubscriptions ??= new CompositeDisposable();

    protected IObservable<bool>? Availability
    {
        get => _availability;
        set
        {
            // Null or the same observable is ignored, so one source is never subscribed twice.
            if (value == null || ReferenceEquals(value, _availability))
            {
                return;
            }

            _availability = value;
            _availability.Subscribe(available =>
            {
                Reporter.OnNext(available);
            });
        }
    }

    public virtual void Dispose()
    {
        Subscriptions?.Dispose();
    }
}
