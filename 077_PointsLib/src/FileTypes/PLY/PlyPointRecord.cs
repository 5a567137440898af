/*
 * Defines a packed 16-byte PLY point: three float coordinates, then four colour bytes.
 */
using System.Buffers;
using System.Runtime.InteropServices;
using System.IO.Enumeration;

namespace PointsLib.FileTypes.PLY;

/// <summary>
/// Pack = 1 removes padding, so the size stays 16 bytes.
/// </summary>
[StructLayout(LayoutKind.Sequential, Pack = 1)]
internal struct PlyPointRecord
{
  public float x, y, z;      // 12 bytes
  public byte r, g, b, a;    // 4 byte
}   // total 16 bytes
