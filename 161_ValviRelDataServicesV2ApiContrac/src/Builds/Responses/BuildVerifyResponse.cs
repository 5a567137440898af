/*
 * Wraps one BuildStatus value.
 */
namespace InTouch.DataServicesV2.Api.Contracts.V1.Builds.Responses;

using System.Text.Json.Serialization;

public class BuildVerifyResponse
{
    #region Properties

    /// <summary>
    /// JsonStringEnumConverter writes the member name, such as "VersionAlreadyExists" instead of 2,
    /// so renaming a member changes the value on the wire.
    /// </summary>
    [JsonConverter(typeof(JsonStringEnumConverter))]
    public BuildStatus Status { get; set; }

    #endregion
}
