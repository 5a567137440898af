/*
 * One face of a font: name, hash, version and extension strings, plus a creation time as a
 * DateTimeOffset, which keeps the UTC offset alongside the timestamp.
 */
namespace InTouch.DataServicesV2.Api.Contracts.V1.ApplicationManifest.Responses;

using System;

public class FaceResponse
{
    #region Properties

    public string Name { get; set; }

    public string Hash { get; set; }

    public string Version { get; set; }

    public string Extension { get; set; }

    public DateTimeOffset Created { get; set; }

    #endregion
}
