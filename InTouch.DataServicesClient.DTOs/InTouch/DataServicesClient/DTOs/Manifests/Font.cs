/*
 * A font that a manifest installs, grouped by font name. Each face is identified by its hash,
 * version and extension.
 */
namespace InTouch.DataServicesClient.DTOs.Manifests;

public class Font
{
    public Guid FileContextId { get; set; }
    public string FontName { get; set; }
    /// <summary>
    /// Starts as an empty list rather than null.
    /// </summary>
    public List<Face> Faces { get; set; } = new();
}

public class Face
{
    public string Name { get; set; }
    public string Hash { get; set; }
    public string Version { get; set; }
    public string Extension { get; set; }
    public DateTimeOffset Created { get; set; }
}
