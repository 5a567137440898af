/*
 * A one-way WPF converter that turns a ProbeType into its display label. Some types use localized
 * resource strings, and the rest use fixed literal names.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using GarroDex.Presentation.Interfaces;

namespace GarroDex.Presentation.Converters
{
    public class ProbeTypeToStringConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Anything that is not a ProbeType, null included, yields an empty string, so the
            // bound text goes blank instead of failing.
            if (!(value is ProbeType probeType))
                return string.Empty;

            switch (probeType)
            {
                case ProbeType.HardProbe:
                    return Properties.Resources.HardProbeType;
                // Both intelligent-probe types share one label, so the UI shows them the same way.
                case ProbeType.IntelligentProbe:
                case ProbeType.SmrIntelligentProbe:
                    return "iProbe";
                case ProbeType.TriggerProbe:
                    return Properties.Resources.TriggerProbeType;
                case ProbeType.SensorProbe:
                    return Properties.Resources.SensorProbeType;
                // Laser-line labels are literals and are not localized. A label does not always
                // follow the version number in the enum name, so each new version needs its own
                // entry.
                case ProbeType.LaserLineV1:
                    return "LLP V1";
                case ProbeType.LaserLineV2:
                    return "LLP V2";
                case ProbeType.LaserLineV3:
                    return "LLP V3";
                case ProbeType.LaserLineV4:
                    return "LLP Edge";
                case ProbeType.LaserLineV5:
                    return "LLP ES";
                case ProbeType.LaserLineV6:
                    return "LLP HD";
                case ProbeType.LaserLineV6DS:
                    return "LLP DS";
                case ProbeType.LaserLineV6SD:
                    return "LLP SD";
                case ProbeType.LaserLineV6Color:
                    return "Prizm";
                case ProbeType.LaserLineV7R:
                    return "VELNONORBlu xR";
                case ProbeType.LaserLineV7P:
                    return "VELNONORBlu xP";
                case ProbeType.LaserLineV7S:
                    return "VELNONORBlu xS";
                case ProbeType.LaserLineV7E:
                    return "VELNONORBlu xE";
                // Enum values with no case, including any added later, also show as empty text.
                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// Unsupported; a binding that writes back through this converter throws.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
