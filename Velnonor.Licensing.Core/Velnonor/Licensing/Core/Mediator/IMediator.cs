namespace Velnonor.Licensing.Core.Mediator
{
    /// <summary>
    /// Passes requests to the handlers registered for their type.
    /// </summary>
    public interface IMediator
    {
        void RegisterHandler<TRequest>(Action<TRequest> handler);

        void Send<TRequest>(TRequest request);
    }
}
