/*
 * Names one exported plugin and lists the build files that belong to it.
 */
namespace InTouch.DataServicesV2.Api.Contracts.V1.Builds.Requests;

using System.Collections.Generic;

public class PluginRequest
{
    #region Properties

    public string Name { get; set; }

    public IEnumerable<BuildFileRequest> Files { get; set; }

    #endregion
}
