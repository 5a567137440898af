/*
 * Fills an array by repeating a pattern. The pattern is copied to the front, then the filled
 * prefix is copied onto the space right after it, doubling each pass, and one last copy covers the
 * rest. Both overloads run the same steps as block copies, so the work takes about log2(length /
 * pattern length) copies.
 */
using System;
using System.Runtime.CompilerServices;

namespace UtilitiesLib.Extensions
{
    public static class ArrayExtensions
    {
        public static void Fill<T>(this T[] destinationArray, params T[] value)
        {
            if (destinationArray is null)
            {
                throw new ArgumentNullException(nameof(destinationArray));
            }

            // The pattern must be strictly shorter than the destination; equal length throws.
            if (value.Length >= destinationArray.Length)
            {
                throw new ArgumentException("Length of value array must be less than length of destination");
            }

            if (value.Length == 0)
            {
                return;
            }

            Array.Copy(value, destinationArray, value.Length);

            // Doubling stops at half the length rounded up, so the final copy never reads past the
            // filled prefix. Example: length 10 with pattern 3 gives halfLength 5; one pass copies
            // 3 elements to index 3, copyLength becomes 6, and the final copy moves 4 elements
            // from index 0 to index 6.
            int halfLength = (destinationArray.Length + 1) / 2;
            int copyLength;
            for (copyLength = value.Length; copyLength < halfLength; copyLength <<= 1)
            {
                Array.Copy(destinationArray, 0, destinationArray, copyLength, copyLength);
            }

            Array.Copy(destinationArray, 0, destinationArray, copyLength, destinationArray.Length - copyLength);
        }

        /// <summary>
        /// Array.Copy treats both two-dimensional arrays as row-major sequences, so the pattern
        /// wraps across rows and Length counts all elements.
        /// </summary>
        public static void Fill<T>(this T[,] destinationArray, T[,] value)
        {
            if (destinationArray is null)
            {
                throw new ArgumentNullException(nameof(destinationArray));
            }

            if (value.Length >= destinationArray.Length)
            {
                throw new ArgumentException("Length of value array must be less than length of destination");
            }

            if (value.Length == 0)
            {
                return;
            }

            Array.Copy(value, destinationArray, value.Length);

            int halfLength = (destinationArray.Length + 1) / 2;
            int copyLength;
            for (copyLength = value.Length; copyLength < halfLength; copyLength <<= 1)
            {
                Array.Copy(destinationArray, 0, destinationArray, copyLength, copyLength);
            }

            Array.Copy(destinationArray, 0, destinationArray, copyLength, destinationArray.Length - copyLength);
        }
    }
}
