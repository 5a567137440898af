/*
 * Sends Progress messages through a publisher and subscribers built from the same StructureMap
 * container and checks that each subscriber gets only its own messages. ProgressReader stores what
 * it reads and hands out a task for the next message. The test asks for those tasks before
 * subscribing, then publishes and awaits them with a timeout. After unsubscribing, it publishes a
 * late message and then a probe to confirm the late one is never read.
 */
using InTouch.IPC.Common;
using InTouch.IPC.Publisher;
using InTouch.IPC.Publisher.Abstractions;
using InTouch.IPC.Subscriber;
using InTouch.IPC.Subscriber.Messaging;
using InTouch.IPC.Subscriber.Messaging.Messages;
using StructureMap;
using Xunit;

namespace InTouch.IPC.Tests;

public class Progress
{
    public string App { get; set; }
    public int Percentage { get; set; }
}

/// <summary>
/// Collects what it reads; Next waits for the next message.
/// </summary>
public class ProgressReader : IReadMessage<Progress>
{
    private readonly List<Progress> _read = new();
    /// <summary>
    /// Continuations run asynchronously, so code awaiting this task does not run inside the lock
    /// held by Read.
    /// </summary>
    private TaskCompletionSource<Progress> _next = new(TaskCreationOptions.RunContinuationsAsynchronously);

    public IReadOnlyList<Progress> Received => _read;

    public void Read(Progress message)
    {
        lock (_read)
        {
            _read.Add(message);
            // TrySetResult does not throw when a second message arrives before Next is called
            // again; such a message is stored but completes no new task.
            _next.TrySetResult(message);
        }
    }

    public Task<Progress> Next()
    {
        lock (_read)
        {
            // Each call replaces the source, so a caller must call Next before the message it
            // waits for arrives.
            _next = new TaskCompletionSource<Progress>(TaskCreationOptions.RunContinuationsAsynchronously);
            return _next.Task;
        }
    }
}

/// <summary>
/// Through the Mosquitto broker on loopback, as the InTouch programs join it: registries in a
/// StructureMap container, the publisher of Broadcast.HostName, subscribers on the aggregator.
/// </summary>
public class MessagingTests : IDisposable
{
    /// <summary>
    /// Bounds each wait so a lost message fails the test instead of hanging it.
    /// </summary>
    private static readonly TimeSpan Timeout = TimeSpan.FromSeconds(10);
    /// <summary>
    /// xUnit builds a new class instance per test, so each test gets its own container, disposed in
    /// Dispose.
    /// </summary>
    private readonly Container _container = new(cfg =>
    {
        cfg.AddRegistry(new PublisherRegistry());
        cfg.AddRegistry(new SubscriberRegistry());
    });

    public void Dispose() => _container.Dispose();

    [Fact]
    public async Task MessageByTopicReachesOnlyThatTopicsSubscribers()
    {
        var aggregator = _container.GetInstance<IMessageAggregator>();
        var onTopic = new ProgressReader();
        var onDefault = new ProgressReader();
        var topicNext = onTopic.Next();
        var defaultNext = onDefault.Next();
        await aggregator.SubscribeAsync(onTopic, Broadcast.HostName, "UninstallProgress");
        await aggregator.SubscribeAsync(onDefault);

        var publisher = _container.GetInstance<IMessagePublisher>();
        Assert.True(await publisher.PublishByTopicAsync(new Progress { App = "Uninstall", Percentage = 10 }, "UninstallProgress"));
        var received = await topicNext.WaitAsync(Timeout);
        Assert.Equal(("Uninstall", 10), (received.App, received.Percentage));

        Assert.True(await publisher.PublishAsync(new Progress { App = "Default", Percentage = 20 }));
        Assert.Equal("Default", (await defaultNext.WaitAsync(Timeout)).App);
        // Exactly one message in each reader shows the topic message skipped the default
        // subscriber and the default message skipped the topic subscriber.
        Assert.Single(onDefault.Received);
        Assert.Single(onTopic.Received);

        // After unsubscribing, nothing more is read.
        await aggregator.UnsubscribeAsync(onTopic);
        Assert.True(await publisher.PublishByTopicAsync(new Progress { App = "Late" }, "UninstallProgress"));
        // No event marks a message that never arrives, so the probe sent after the late message
        // gives a delivery to wait for before checking onTopic.
        var probe = onDefault.Next();
        Assert.True(await publisher.PublishAsync(new Progress { App = "Probe" }));
        await probe.WaitAsync(Timeout);
        Assert.Single(onTopic.Received);
    }
}
