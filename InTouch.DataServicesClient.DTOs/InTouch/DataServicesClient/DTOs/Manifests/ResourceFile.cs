/*
 * A named resource of a manifest, identified by its hash, with its text content.
 */
namespace InTouch.DataServicesClient.DTOs.Manifests;

public class ResourceFile
{
    public string Name { get; set; }
    public string Hash { get; set; }
    public string Content { get; set; }
}
