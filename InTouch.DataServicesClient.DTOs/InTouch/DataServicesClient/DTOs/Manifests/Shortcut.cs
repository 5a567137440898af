/*
 * A shortcut that a manifest asks for: its name, description, target path and arguments.
 */
namespace InTouch.DataServicesClient.DTOs.Manifests;

public class Shortcut
{
    public string Name { get; set; }
    public string Description { get; set; }
    public string Path { get; set; }
    public string Args { get; set; }
}
