/*
 * Holds an angle and a spin-angle delta, each paired with a separate graph value.
 */
namespace GarroDex.Interfaces
{
    public interface ISphereCompensationValidation
    {
        double Angle { get; set; }
        double SpinAngleDelta { get; set; }
        double AngleGraphValue { get; set; }
        double SpinAngleDeltaGraphValue { get; set; }
    }
}
