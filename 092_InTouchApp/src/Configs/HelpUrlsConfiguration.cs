/*
 * Settable string properties for four help links, in the shape the binding helpers can fill.
 */
namespace InTouch.App.Configs;

public class HelpUrlsConfiguration
{
    public string ReleaseNotes { get; set; }
    
    public string InternalTroubleshooting { get; set; }
    
    public string ExternalTroubleshooting { get; set; }
    
    public string ContactInformation { get; set; }
}
