namespace InTouch.ApiControllers.Domain;

/// <summary>
/// Answer of the service to a request to cancel a running operation.
/// </summary>
public enum RequestCancelOperationStatusCode
{
    Success,
    Accepted,
    NotFound,
    OperationNotFound,
    Error
}
