using System;
using System.Runtime.InteropServices;

namespace GarviTor.CSWrapperUtilities
{
    public static class InterOpUtils
    {
        /// <summary>
        /// Copies length elements of source, starting at startIndex, into native memory at
        /// destination.
        /// </summary>
        private static unsafe void CopyToNative<T>(T[] source, int startIndex, IntPtr destination, int length)
        {
            if (source == null)
            {
                throw new ArgumentNullException(nameof(source));
            }
            if (destination == IntPtr.Zero)
            {
                throw new ArgumentNullException(nameof(destination));
            }

            // Span over a raw pointer, so T must hold no managed references.
            var destSpan = new Span<T>((void*)destination, length);
            var sourceSpan = new Span<T>(source, startIndex, length);
            sourceSpan.CopyTo(destSpan);
        }

        /// <summary>
        /// Copies 2d arrays of ushort into unmanaged memory so they can be used in an IntPtr[].
        /// </summary>
        /// <param name="inputArrayOfArrays">A 2-dimensioal array of ushort arrays.</param>
        /// <param name="indicesToMarshal">An array of indices that are to be copied into unmanaged memory.</param>
        /// <param name="countOfIndicesToCopy">The count of the array to copy (that starts at 0 and ends at [number-of-indices-suppled - 1]).</param>
        /// <param name="maintainOriginalArraySize">Default false. If true, maintains the size of the orginal array regardless of number of indices to marshal.
        /// If false, returns an array the size of the number of indices supplied.</param>
        public static IntPtr[] Marshal2Dto1DPtr(ushort[][] inputArrayOfArrays, int[] indicesToMarshal, int countOfIndicesToCopy, bool maintainOriginalArraySize = false)
        {
            // The result is sized to the whole input only when positions are kept. Otherwise it
            // holds just the first countOfIndicesToCopy selections.
            int numberOfPointsToReturn = maintainOriginalArraySize ? inputArrayOfArrays.Length : countOfIndicesToCopy;
            // The minimum block size is taken from the first selected array. A longer array gets
            // a block of its own length.
            int arrayLength = inputArrayOfArrays[indicesToMarshal[0]].Length;

            IntPtr[] ret = new IntPtr[numberOfPointsToReturn];

            for (int i = 0; i < countOfIndicesToCopy; ++i)
            {
                int indexToMarshal = indicesToMarshal[i];
                int sizeOfUShort = sizeof(ushort);
                // The byte size is element size times length. For example, 100 ushorts need 2 *
                // 100 = 200 bytes.
                IntPtr ptr = Marshal.AllocCoTaskMem(sizeOfUShort * Math.Max(arrayLength, inputArrayOfArrays[indexToMarshal].Length));
                CopyToNative(inputArrayOfArrays[indexToMarshal], 0, ptr, inputArrayOfArrays[indexToMarshal].Length);
                // With maintainOriginalArraySize, each block goes back to its source index, so
                // unselected slots stay IntPtr.Zero. With it false, blocks are packed in the order
                // of indicesToMarshal.
                ret[(maintainOriginalArraySize ? indexToMarshal : i)] = ptr;
            }

            return ret;
        }

        /// <summary>
        /// Copies 2d arrays of ushort into unmanaged memory so they can be used in an IntPtr[].
        /// </summary>
        /// <param name="inputArrayOfArrays">A 2-dimensioal array of ushort arrays.</param>
        /// <param name="countOfPoints">The count of the array to copy (that starts at 0 and ends at [number-of-indices-suppled - 1]).</param>
        public static IntPtr[] Marshal2Dto1DPtr(ushort[][] inputArrayOfArrays, int countOfPoints)
        {
            // The minimum block size is taken from inputArrayOfArrays[0]. A longer array gets a
            // block of its own length.
            int arrayLength = inputArrayOfArrays[0].Length;
            IntPtr[] ret = new IntPtr[countOfPoints];

            for (int i = 0; i < countOfPoints; ++i)
            {
                int sizeOfUShort = sizeof(ushort);
                IntPtr ptr = Marshal.AllocCoTaskMem(sizeOfUShort * Math.Max(arrayLength, inputArrayOfArrays[i].Length));
                CopyToNative(inputArrayOfArrays[i], 0, ptr, inputArrayOfArrays[i].Length);
                ret[i] = ptr;
            }

            return ret;
        }

        /// <summary>
        /// Releases the unmanaged memory, if not null, and sets the array to null.
        /// </summary>
        public static void FreeMarshalledMemory(ref IntPtr[] marshalledObjects)
        {
            if (marshalledObjects == null)
            {
                return;
            }

            // Zero slots from unselected positions can stay in the array, because FreeCoTaskMem
            // ignores IntPtr.Zero.
            foreach (var p in marshalledObjects)
            {
                Marshal.FreeCoTaskMem(p);
            }

            // Clearing the caller's reference makes a second call return early instead of freeing
            // the same blocks twice.
            marshalledObjects = null;
        }
    }
}
