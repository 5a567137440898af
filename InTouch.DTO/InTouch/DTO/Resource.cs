namespace InTouch.DTO;

/// <summary>
/// A named text resource of an app version (e.g. its description).
/// </summary>
public class Resource
{
    public string Name { get; set; }
    public string Content { get; set; }
}
