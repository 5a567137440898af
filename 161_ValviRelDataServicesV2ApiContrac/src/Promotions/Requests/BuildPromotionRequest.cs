/*
 * Asks to promote a build version string to a destination channel.
 */
namespace InTouch.DataServicesV2.Api.Contracts.V1.Promotions.Requests;

using System;

public class BuildPromotionRequest
{
    #region Properties

    public string BuildVersion { get; set; }

    public string DestinationChannel { get; set; }

    /// <summary>
    /// Marked Obsolete, so code compiled against this contract gets warning CS0618 wherever it sets
    /// or reads this flag.
    /// </summary>
    [Obsolete("This parameter no longer has effect, is just ignore, please promote applications individually")]
    public bool IsToPromoteRelatedApps { get; set; }

    #endregion
}
