/*
 * Reads and writes single binary values of the eight PLY scalar types, choosing the BinaryReader
 * or BinaryWriter call by the value's runtime type when writing and by a given Type when reading.
 */
using System;
using System.IO;

namespace GarviTor.Spatial.PLYFiles
{
	/// <summary>
	/// Reads and writes the binary values of the PLY scalar types (little-endian, as BinaryReader and
	/// BinaryWriter do).
	/// </summary>
	public static class PlyDataTypeExtensions
	{
		public static void WriteDataType<T>(this BinaryWriter writer, T value)
		{
			// The match is on the runtime type, so a boxed or generic value still picks its own
			// overload; a null value or any other type reaches default and throws.
			switch (value)
			{
				case sbyte v: writer.Write(v); break;
				case byte v: writer.Write(v); break;
				case short v: writer.Write(v); break;
				case ushort v: writer.Write(v); break;
				case int v: writer.Write(v); break;
				case uint v: writer.Write(v); break;
				case float v: writer.Write(v); break;
				case double v: writer.Write(v); break;
				default: throw new ArgumentException($"{typeof(T).Name} is not a PLY data type.");
			}
		}

		/// <summary>
		/// The result comes back boxed, so callers must unbox it to exactly the requested type.
		/// </summary>
		public static object ReadDataType(this BinaryReader reader, Type type)
		{
			if (type == typeof(sbyte)) return reader.ReadSByte();
			if (type == typeof(byte)) return reader.ReadByte();
			if (type == typeof(short)) return reader.ReadInt16();
			if (type == typeof(ushort)) return reader.ReadUInt16();
			if (type == typeof(int)) return reader.ReadInt32();
			if (type == typeof(uint)) return reader.ReadUInt32();
			if (type == typeof(float)) return reader.ReadSingle();
			if (type == typeof(double)) return reader.ReadDouble();
			throw new ArgumentException($"{type?.Name} is not a PLY data type.");
		}
	}
}
