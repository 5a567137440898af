namespace GarroDex.Interfaces
{
    /// <summary>
    /// The set of sphere compensation points being measured, in the order the sequence runs:
    /// estimation, two measuring sets and verification.
    /// </summary>
    public enum CompensationSet
    {
        Estimation,
        CaratGranular,
        CaratGranular1,
        Set1,
        Set1A,
        Set2,
        Set2B,
        Verification,
        Verification2
    }
}
