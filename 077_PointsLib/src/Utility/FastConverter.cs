/*
 * Reinterprets a byte buffer as doubles in machine byte order, eight bytes per value, so 16 bytes
 * give two doubles.
 */
using System;

namespace PointsLib.Utility
{
    public static class FastConverter
    {
        public static double[] FromByteArrayToDoubleArray(ref byte[] byte_array)
        {
            double[] d_array = new double[byte_array.Length/ 8];
            // A length that is not a multiple of eight leaves d_array too small, and BlockCopy
            // throws.
            Buffer.BlockCopy(byte_array, 0, d_array, 0, byte_array.Length);
            return d_array;
        }
    }
}
