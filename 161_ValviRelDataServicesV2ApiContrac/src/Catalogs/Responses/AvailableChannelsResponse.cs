/*
 * Wraps a collection of channel names as strings, which is null unless the sender sets it.
 */
namespace InTouch.DataServicesV2.Api.Contracts.V1.Catalogs.Responses;

using System.Collections.Generic;

public class AvailableChannelsResponse
{
    #region Properties

    public IEnumerable<string> Channels { get; set; }

    #endregion
}
