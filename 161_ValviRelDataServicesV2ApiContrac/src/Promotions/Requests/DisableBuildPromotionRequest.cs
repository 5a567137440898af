/*
 * The same version and destination-channel pair as BuildPromotionRequest, without the obsolete
 * related-apps flag.
 */
namespace InTouch.DataServicesV2.Api.Contracts.V1.Promotions.Requests;


public class DisableBuildPromotionRequest
{
    #region Properties

    public string BuildVersion { get; set; }

    public string DestinationChannel { get; set; }

    #endregion
}
