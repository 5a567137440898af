/*
 * Lists three camera kinds, each paired through a Description attribute with a readable label.
 */
using System.ComponentModel;

namespace GarviTor.Revo.ZebPanoAligner
{
    public static class ZebPanoInfo
    {
        public enum CameraType
        {
            [Description("Standard")]
            Ricoh,
            [Description("Thermal")]
            FlirThermal,
            [Description("Time Synched")]
            TimeSynched
        }
    }
}
