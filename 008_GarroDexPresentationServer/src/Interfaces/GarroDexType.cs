/*
 * Kinds of GarroDex with explicit numbers, so the values stay fixed even if members are reordered.
 * None = 0 is the default value.
 */
namespace GarroDex.Presentation.Server.Interfaces
{
    public enum GarroDexType
    {
        None = 0,
        Edge = 1,
        Gage = 2,
        Platinum = 3,
        Quantum = 4,
        Advantage = 5,
        DigitalTemplate = 6,
        Fusion = 7,
        Prime = 8,
        Titanium = 9,
        QuantumSeries = 10,
        TorraRia = 11,
        QuantumMax = 12,
        GageMax = 13,
        QuantumX = 14
    }
}
