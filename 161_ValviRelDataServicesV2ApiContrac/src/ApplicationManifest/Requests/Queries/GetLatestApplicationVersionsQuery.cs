/*
 * Query taking two string arrays, application names and channels; the type expresses no pairing
 * between entries of the two arrays.
 */
namespace InTouch.DataServicesV2.Api.Contracts.V1.ApplicationManifest.Requests.Queries;

public class GetLatestApplicationVersionsQuery
{
    #region Properties

    public string[] ApplicationNames { get; set; }

    public string[] Channels { get; set; }

    #endregion
}
