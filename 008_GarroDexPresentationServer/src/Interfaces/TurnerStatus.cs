/*
 * Turner states: disabled, or referenced or not, each of which can also occur at stress.
 */
namespace GarroDex.Presentation.Server.Interfaces
{
    public enum TurnerStatus
    {
        Disabled,
        Referenced,
        NotReferenced,
        ReferencedAtStress,
        NotReferencedAtStress
    }
}
