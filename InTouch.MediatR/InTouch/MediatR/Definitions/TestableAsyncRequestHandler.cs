namespace InTouch.MediatR.Definitions;

/// <summary>
/// Base of the command handlers: the work goes in the protected Handle; MediatR, and a caller
/// holding the handler by its interface, reach it through <see cref="ICommandHandler{TCommand}"/>.
/// </summary>
public abstract class TestableAsyncRequestHandler<TCommand> : ICommandHandler<TCommand>
    where TCommand : ICommand
{
    Task global::MediatR.IRequestHandler<TCommand>.Handle(TCommand request, CancellationToken cancellationToken) =>
        Handle(request, cancellationToken);

    protected abstract Task Handle(TCommand request, CancellationToken cancellationToken);
}
