/*
 * Names the help sections the application can open; Default is the first member, so it is the
 * value of an uninitialized HelpTopics.
 */
namespace GarroDex.Presentation
{
    public enum HelpTopics
    {
        Default,
        Probes,
        LaserLineProbeSettings,
        ProbesViewLog,
        HoleCompensationWithGuidanceQuantumSeries6Axis,
        HoleCompensationWithGuidance,
        HoleCompensation,
        SphereCompensationSixAxis,
        SphereCompensationSevenAxis,
        PlaneCompensation,
        ArmCompensation,
        Spat,
        Diagnostics,
        Configuration,
        Temperature,
        EightAxisCompensation
    }
}
