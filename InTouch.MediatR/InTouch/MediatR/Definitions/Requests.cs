using MediatR;

namespace InTouch.MediatR.Definitions;

/// <summary>
/// A request that changes something and answers nothing.
/// </summary>
public interface ICommand : IRequest
{
}

/// <summary>
/// A request that changes something and answers with a result.
/// </summary>
public interface ICommand<out TResult> : IRequest<TResult>
{
}

public interface ICommandHandler<in TCommand> : IRequestHandler<TCommand>
    where TCommand : ICommand
{
}

public interface ICommandHandler<in TCommand, TResult> : IRequestHandler<TCommand, TResult>
    where TCommand : ICommand<TResult>
{
}

/// <summary>
/// A request that only reads.
/// </summary>
public interface IQuery<out TResult> : IRequest<TResult>
{
}

public interface IQueryHandler<in TQuery, TResult> : IRequestHandler<TQuery, TResult>
    where TQuery : IQuery<TResult>
{
}

/// <summary>
/// Something that happened, published to every handler of its type.
/// </summary>
public interface IEvent : INotification
{
}

public interface IEventHandler<in TEvent> : INotificationHandler<TEvent>
    where TEvent : IEvent
{
}

public interface IEventsMediator
{
    Task Publish(IEvent @event, CancellationToken cancellationToken = default);
}
