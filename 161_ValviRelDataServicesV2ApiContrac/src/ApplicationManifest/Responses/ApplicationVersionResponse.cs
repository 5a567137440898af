/*
 * Version summary of one application on a channel, with its related applications nested
 * recursively.
 */
namespace InTouch.DataServicesV2.Api.Contracts.V1.ApplicationManifest.Responses;

using System.Collections.Generic;

public class ApplicationVersionResponse
{
    #region Properties

    public string Name { get; set; }

    public string Channel { get; set; }

    public string Version { get; set; }

    public string CommercialVersion { get; set; }

    /// <summary>
    /// Initialized to an empty list, so a new instance never reports null. Entries are of the same
    /// type, so related apps can nest further levels.
    /// </summary>
    public IList<ApplicationVersionResponse> RelatedApps { get; set; } = new List<ApplicationVersionResponse>();

    #endregion
}
