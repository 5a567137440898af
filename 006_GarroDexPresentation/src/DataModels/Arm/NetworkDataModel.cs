/*
 * Describes one wireless network for display and selection, with its name, selection state,
 * optional signal reading and security settings.
 */
using GarroDex.Interfaces;
using GarroDex.Presentation.Interfaces;

namespace GarroDex.Presentation.DataModels.Arm
{
    public class NetworkDataModel
    {
        public string Name { get; set; }

        public bool IsSelected { get; set; }

        /// <summary>
        /// Null means no signal reading is available.
        /// </summary>
        public int? Rssi { get; set; }

        /// <summary>
        /// Maps Rssi to a level from 1 to 5 using fixed thresholds. Example: -68 fails the -67
        /// check but passes -70, which gives 3. Null, or anything below -80, gives 1.
        /// </summary>
        public int SignalStrength
        {
            get
            {
                if (Rssi == null)
                    return 1;

                if (Rssi >= -30)
                    return 5;
                else if (Rssi >= -67)
                    return 4;
                else if (Rssi >= -70)
                    return 3;
                else if (Rssi >= -80)
                    return 2;
                else
                    return 1;
            }
        }

        public string Password { get; set; }

        public WifiPasswordFormatType PasswordFormat { get; set; }

        public SecurityType SecurityProtocol { get; set; }
    }
}
