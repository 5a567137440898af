/*
 * Shortcut entry with a name, description, target path and argument string; its fields match
 * ShortcutRequest one for one.
 */
namespace InTouch.DataServicesV2.Api.Contracts.V1.ApplicationManifest.Responses;

public class ShortcutResponse
{
    #region Properties

    public string Name { get; set; }

    public string Description { get; set; }

    public string Path { get; set; }

    public string Args { get; set; }

    #endregion
}
