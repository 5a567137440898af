/*
 * Query holding an array of prerequisite definition names.
 */
namespace InTouch.DataServicesV2.Api.Contracts.V1.PreRequisites.Requests.Queries;

public class ValidatePreRequisitesDefinitionQuery
{
    #region Properties

    public string[] DefinitionsName { get; set; }

    #endregion
}
