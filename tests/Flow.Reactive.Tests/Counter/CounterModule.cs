using System.Reactive;
using System.Reactive.Linq;
using Flow.Reactive.Services;
using Flow.Reactive.Streams.Ephemeral.Commands;
using Flow.Reactive.Streams.Persisted;
using Flow.Reactive.Streams.Persisted.Json;

// A flow module of the test: commands add amounts to a total kept as JSON and to a history kept in
// memory; a second handler fails on purpose.
namespace Flow.Reactive.Tests.Counter
{
    public class AddCommand(int amount) : Command
    {
        public int Amount { get; } = amount;
    }

    public class FailCommand : Command
    {
    }

    public class Total : JsonStreamData
    {
        public int Value { get; set; }
    }

    internal class TotalStream : JsonStream<Total>
    {
        public static DirectoryInfo Folder { get; set; }

        public override bool Public => true;

        protected override DirectoryInfo Directory => Folder;
    }

    public class History : PersistedStreamData
    {
        public List<int> Amounts { get; } = new();
    }

    internal class HistoryStream : PersistedStream<History>
    {
        public override History InitialState => new History();
    }

    internal class AddHandler : HandlerNano<AddCommand>
    {
        public override IObservable<Unit> Connect() =>
            Handle
                .UpdateAnd(this, (AddCommand command, History history) => history.Amounts.Add(command.Amount))
                .Update(this, (AddCommand command, Total total) => total.Value += command.Amount);
    }

    internal class FailHandler : HandlerNano<FailCommand>
    {
        public override IObservable<Unit> Connect() =>
            Handle.Select<FailCommand, Unit>(_ => throw new InvalidOperationException("handler failed"));
    }
}
