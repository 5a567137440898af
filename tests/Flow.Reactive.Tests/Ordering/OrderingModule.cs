using System.Reactive;
using System.Reactive.Linq;
using Flow.Reactive.Services;
using Flow.Reactive.Streams.Ephemeral.Commands;
using Flow.Reactive.Streams.Persisted;

// A flow module of the test whose nano updates the state it follows: raising the level to an odd
// value makes the normalizer raise it again to the next even one.
namespace Flow.Reactive.Tests.Ordering
{
    public class RaiseCommand : Command
    {
    }

    public class Level : PersistedStreamData
    {
        public int Value { get; set; }
    }

    internal class LevelStream : PersistedStream<Level>
    {
        public override Level InitialState => new Level();
    }

    internal class RaiseHandler : HandlerNano<RaiseCommand>
    {
        public override IObservable<Unit> Connect() =>
            Handle.Update(this, (RaiseCommand _, Level level) => level.Value++);
    }

    internal class Normalizer : QueryNano<Level>
    {
        public override IObservable<Unit> Connect() =>
            Query
                .Where(level => level.Value % 2 == 1)
                .Update(this, (Level _, Level level) => level.Value++);
    }
}
