/*
 * Tests Marshal2Dto1DPtr with indices 2 and 0 chosen from three arrays, in both result layouts,
 * and then FreeMarshalledMemory.
 */
using System.Runtime.InteropServices;
using GarviTor.CSWrapperUtilities;
using Xunit;

namespace Foundation.Tests
{
    public class InterOpTests
    {
        [Fact]
        public void Marshal2Dto1DPtr_copies_selected_arrays_to_their_own_positions_and_frees_them()
        {
            var input = new[] { new ushort[] { 1, 2 }, new ushort[] { 3, 4 }, new ushort[] { 5, 6 } };

            // With maintainOriginalArraySize the result has one slot for each input array; slot 1
            // was not chosen and stays IntPtr.Zero.
            var pointers = InterOpUtils.Marshal2Dto1DPtr(input, new[] { 2, 0 }, 2, maintainOriginalArraySize: true);

            Assert.Equal(3, pointers.Length);
            Assert.Equal(IntPtr.Zero, pointers[1]);
            var copy = new short[2];
            // Marshal.Copy has no ushort overload, so the values are read back as short; these
            // small values are the same in both types.
            Marshal.Copy(pointers[2], copy, 0, 2);
            Assert.Equal(new short[] { 5, 6 }, copy);
            Marshal.Copy(pointers[0], copy, 0, 2);
            Assert.Equal(new short[] { 1, 2 }, copy);

            // Without the flag, the pointers are packed in selection order, so slot 0 holds array
            // 2.
            var packed = InterOpUtils.Marshal2Dto1DPtr(input, new[] { 2, 0 }, 2);
            Assert.Equal(2, packed.Length);
            Marshal.Copy(packed[0], copy, 0, 2);
            Assert.Equal(new short[] { 5, 6 }, copy);

            InterOpUtils.FreeMarshalledMemory(ref pointers);
            InterOpUtils.FreeMarshalledMemory(ref packed);
            // Freeing through ref sets the caller's variable to null.
            Assert.Null(pointers);
        }
    }
}
