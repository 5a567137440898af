/*
 * Holds the colourising options; colourising is on by default, the paths and mask name start as
 * empty strings rather than null, and the other flags start false.
 */
namespace GarviTor.Tools.Flash.Common
{
    public class ColouriserProcessorSettings
    {
        public bool PerformColourise { get; set; } = true;
        public string VisionFileInPath { get; set; } = string.Empty;
        public string CameraCalibrationFilePath { get; set; } = string.Empty;
        public string MaskName { get; set; } = string.Empty;
        public bool RemoveUncolouredPoints { get; set; }
        public bool ColouriserWithHiRes { get; set; }
    }
}
