/*
 * Generic status response that also reports the install id given at construction alongside the
 * status code.
 */
namespace InTouch.ApiControllers.Responses;

public class RequestAcceptedResponse<T> : RequestGenericResponse<T>
    where T : struct
{
    public string RequestedInstallId { get; }

    public RequestAcceptedResponse(string installId, T statusCode)
        : base(statusCode)
    {
        RequestedInstallId = installId;
    }
}
