/*
 * Wraps one channel string in an object, whereas AvailableChannelsResponse holds many channel
 * strings in one collection.
 */
namespace InTouch.DataServicesV2.Api.Contracts.V1.ApplicationManifest.Responses;

public class AvailableChannelsPerAppResponse
{
    #region Properties

    public string Channel { get; set; }

    #endregion
}
