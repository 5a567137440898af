/*
 * Bundles a unit with its conversion rate and display format string.
 */
namespace GarroDex.Presentation.DataModels
{
    public class LengthUnit
    {
        public LengthUnitEnum Unit { get; set; }
        public double ConversionRate { get; set; }
        public string StrFormat { get; set; }
    }
}
