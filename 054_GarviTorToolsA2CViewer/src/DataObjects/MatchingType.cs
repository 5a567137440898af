/*
 * Distinguishes whether static-to-control-point pairs are computed automatically or picked by
 * hand.
 */
namespace GarviTor.Tools.A2CViewer.DataObjects
{
    public enum MatchingType
    {
        Auto,
        Manual
    }
}
