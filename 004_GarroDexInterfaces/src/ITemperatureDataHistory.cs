/*
 * Holds temperature history: a count, start and end markers for 24-hour and 30-minute windows, a
 * current timestamp, nine numbered float series and an average series.
 */
namespace GarroDex.Interfaces
{
    public interface ITemperatureDataHistory
    {
        /// <summary>
        /// Kept apart from the arrays, so nothing here forces it to equal their lengths.
        /// </summary>
        int TemperatureHistoryCount { get; set; }
        int TemperatureStartTime24Hr { get; set; }
        int TemperatureEndTime24Hr { get; set; }
        int TemperatureStartTime30Min { get; set; }
        int TemperatureEndTime30Min { get; set; }
        int CurrentTimeStamp { get; set; }
        float[] Temperature1 { get; set; }
        float[] Temperature2 { get; set; }
        float[] Temperature3 { get; set; }
        float[] Temperature4 { get; set; }
        float[] Temperature5 { get; set; }
        float[] Temperature6 { get; set; }
        float[] Temperature7 { get; set; }
        float[] Temperature8 { get; set; }
        float[] Temperature9 { get; set; }
        float[] AverageTemperature { get; set; }
    }
}
