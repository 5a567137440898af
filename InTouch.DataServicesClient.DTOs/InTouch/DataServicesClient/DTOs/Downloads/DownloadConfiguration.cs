namespace InTouch.DataServicesClient.DTOs.Downloads;

/// <summary>
/// Where and how files are downloaded (from the storage authorization answer).
/// </summary>
public class DownloadConfiguration
{
    public string HostType { get; set; }
    public string FileBaseUrl { get; set; }
    public string PublicFileBaseUrl { get; set; }
    public string Token { get; set; }
    public bool RequiresToken { get; set; }
}

public enum DownloadHostType
{
    AWSCloudFront
}
