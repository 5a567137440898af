using GarroDex.Interfaces;

namespace GarroDex
{
    public partial class GarroDexInterfaceFactory
    {
        /// <summary>
        /// The arm's slot: its place in the driver's list of connected arms, or -1 when no
        /// connected arm has this serial number (or the place is past the last slot).
        /// </summary>
        internal int VerifySerialNumber(string garroDexSerialNumber)
        {
            var serial_numbers = the_api.GetSerialNumbers();
            for (int i = 0; i < serial_numbers.Length && i < the_api_arms.Length; i++)
            {
                if (serial_numbers[i].Item1 == garroDexSerialNumber)
                    return i;
            }

            return -1;
        }
    }
}
