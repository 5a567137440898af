/*
 * Holds one option, whether fisheye images are output.
 */
namespace InstaProcessor.Common;

#region Using Directives

#endregion // Using Directives

public class InstaProcessorSettings
{
    public bool OutputFisheyeImages { get; set; }
}
