/*
 * An immutable snapshot of a probe's name and three state flags, set once through the constructor
 * and exposed through get-only properties with no validation.
 */
namespace GarroDex.Presentation.EightAxis
{
    public class ProbeDto
    {
        public ProbeDto(string originalName, bool isHardProbe, bool isProbeActive, bool isCalibrated)
        {
            this.OriginalName = originalName;
            this.IsHardProbe = isHardProbe;
            this.IsProbeActive = isProbeActive;
            this.IsCalibrated = isCalibrated;
        }
        public string OriginalName { get; }
        public bool IsHardProbe { get; }
        public bool IsProbeActive { get; }
        public bool IsCalibrated { get; }
    }
}
