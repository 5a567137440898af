using System.IO;
using System.Runtime.InteropServices;

namespace PointsLib.FileTypes
{
    /// <summary>
    /// Copies blittable structs to and from raw bytes. The layout comes from Marshal.SizeOf, so the
    /// struct layout attributes decide how the bytes are read.
    /// </summary>
    public static class StructMarshaller
    {
        // Creates a structure given a binary reader using pinned memory

        public static T ReadBinaryStruct<T>(BinaryReader reader)
        {
            // ReadBytes returns fewer bytes at end of stream, so a short read is reported as
            // end of stream.
            var sz = Marshal.SizeOf(typeof(T));
            var buf = reader.ReadBytes(sz);
            if (buf.Length < sz)
                throw new EndOfStreamException();
            // The buffer is pinned so its address stays fixed while PtrToStructure reads from it.
            var gch = GCHandle.Alloc(buf, GCHandleType.Pinned);
            var stuff = Marshal.PtrToStructure(gch.AddrOfPinnedObject(), typeof(T));
            gch.Free();
            return (T)stuff;
        }

        // Get the bytes from a structure
        public static byte[] StructToByteArray<T>(T structure)
        {
            var size = Marshal.SizeOf<T>(structure);
            var buffer = Marshal.AllocHGlobal(size);
            var destination = new byte[size];
            // Passing true frees any old contents at the unmanaged buffer before copying.
            Marshal.StructureToPtr(structure, buffer, true);
            Marshal.Copy(buffer, destination, 0, size);
            Marshal.FreeHGlobal(buffer);

            return destination;
        }

        public static T[] ByteArrayToStruct<T>(byte[] source) where T : struct
        {
            // Integer division drops a trailing partial struct. For example, 10 bytes with an
            // 8-byte T gives one element, and Copy writes only its 8 bytes.
            var result = new T[source.Length/Marshal.SizeOf(typeof(T))];

            var handle = GCHandle.Alloc(result, GCHandleType.Pinned);
            try
            {
                var pointer = handle.AddrOfPinnedObject();
                Marshal.Copy(source, 0, pointer, result.Length * Marshal.SizeOf(typeof(T)));
                return result;
            }
            finally
            {
                if (handle.IsAllocated)
                    handle.Free();
            }
        }
    }
}
