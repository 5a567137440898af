/*
 * Error payload holding a list of field-name and message pairs, which starts empty.
 */
namespace InTouch.DataServicesV2.Api.Contracts.V1.Responses;

using System.Collections.Generic;

public class ErrorModel
{
    #region Properties

    public string FieldName { get; set; }

    public string Message { get; set; }

    #endregion
}

public class ErrorResponse
{
    #region Properties

    public List<ErrorModel> Errors { get; set; } = new();

    #endregion

    #region Constructors

    public ErrorResponse()
        :base()
    {
    }

    /// <summary>
    /// Adds the given error as the first entry. A null argument is stored as a null element, since
    /// List.Add accepts null.
    /// </summary>
    public ErrorResponse(ErrorModel error)
    {
        Errors.Add(error);
    }

    #endregion
}
