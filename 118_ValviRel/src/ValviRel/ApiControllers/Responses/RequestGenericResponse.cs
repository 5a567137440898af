/*
 * Read-only status response holding a struct status code, a message derived from it and optional
 * error parameters that stay null unless given.
 */
using System.Collections.Generic;
using InTouch.ApiControllers.Domain;

namespace InTouch.ApiControllers.Responses;

public class RequestGenericResponse<T>
    where T : struct
{
    public RequestGenericResponse(T statusCode, IList<string>? errorParameters = null)
    {
        StatusCode = statusCode;
        ErrorParameters = errorParameters;
    }

    public T StatusCode { get; }
    /// <summary>
    /// Recomputed from StatusCode through ToDescriptionString on every read, so it is never stored.
    /// </summary>
    public string StatusMsg => StatusCode.ToDescriptionString();
    public IList<string>? ErrorParameters { get; }
}
