using System.Reactive.Linq;
using Flow.Reactive.Error;
using Flow.Reactive.StructureMap;
using Flow.Reactive.Tests.Counter;
using StructureMap;
using Xunit;

namespace Flow.Reactive.Tests;

public class FlowTests : IDisposable
{
    private readonly DirectoryInfo _folder = Directory.CreateTempSubdirectory("flow-tests-");

    public FlowTests() => TotalStream.Folder = _folder;

    public void Dispose() => _folder.Delete(recursive: true);

    private static IFlow AttachCounter(out Container container)
    {
        container = new Container();
        container.AttachFlow(("Counter", typeof(AddCommand).Assembly));
        return container.GetInstance<IFlow>();
    }

    [Fact]
    public async Task SentCommandReachesItsHandlerAndTheStatesKeepTheResultAcrossRestarts()
    {
        var flow = AttachCounter(out var container);

        await flow.Send(new AddCommand(2));
        await flow.Send(new AddCommand(3));

        var five = await flow.Query<Total>().FirstAsync();
        Assert.Equal(5, five.Value);

        // Restarting the flow (as the service does after an unhandled error) keeps every state,
        // and the handler is connected again.
        flow.Start();
        Assert.Equal(5, (await flow.Query<Total>().FirstAsync()).Value);
        Assert.Equal(new[] { 2, 3 }, (await flow.Query<History>().FirstAsync()).Amounts);
        await flow.Send(new AddCommand(1));
        Assert.Equal(6, (await flow.Query<Total>().FirstAsync()).Value);
        // An update makes a new value; the one read before stays as it was.
        Assert.Equal(5, five.Value);
        container.Dispose();

        // A new flow reads the JSON stream back from its file; the in-memory state starts over.
        var reborn = AttachCounter(out var second);
        Assert.True(File.Exists(Path.Combine(_folder.FullName, "Total.json")));
        Assert.Equal(6, (await reborn.Query<Total>().FirstAsync()).Value);
        Assert.Empty((await reborn.Query<History>().FirstAsync()).Amounts);
        second.Dispose();
    }

    [Fact]
    public async Task FailingNanoIsReportedAndReconnectedByStart()
    {
        var flow = AttachCounter(out var container);
        var errors = new List<Exception>();
        using var _ = flow.UnhandledException.Subscribe(errors.Add);

        await flow.Send(new FailCommand());
        var error = Assert.IsType<NanoException>(Assert.Single(errors));
        Assert.Equal(nameof(FailHandler), error.Nano);

        // Once failed, the handler is disconnected: the next command is not handled.
        await flow.Send(new FailCommand());
        Assert.Single(errors);

        // The other nanos keep running.
        await flow.Send(new AddCommand(4));
        Assert.Equal(4, (await flow.Query<Total>().FirstAsync()).Value);

        flow.Start();
        await flow.Send(new FailCommand());
        Assert.Equal(2, errors.Count);
        container.Dispose();
    }

    [Fact]
    public async Task StateChangedByItsOwnReaderReachesEveryReaderInOrder()
    {
        var container = new Container();
        container.AttachFlow(("Ordering", typeof(Ordering.Level).Assembly));
        var flow = container.GetInstance<IFlow>();
        var seen = new List<int>();
        using var _ = flow.Query<Ordering.Level>().Subscribe(level => seen.Add(level.Value));

        await flow.Send(new Ordering.RaiseCommand());

        Assert.Equal(new[] { 0, 1, 2 }, seen);
        Assert.Equal(2, (await flow.Query<Ordering.Level>().FirstAsync()).Value);
        container.Dispose();
    }
}
