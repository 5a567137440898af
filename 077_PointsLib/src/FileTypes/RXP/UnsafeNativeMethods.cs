//This namespace defines how to load in .rxp files into the points file format.
using System.Runtime.InteropServices;
using Utilities;

namespace PointsLib.FileTypes.RXP;

/// <summary>
/// Import the unmanaged functions exported by scanifc(-mt).dll
/// </summary>
internal static class UnsafeNativeMethods
{
  /// <summary>
  /// The library is loaded by a path relative to the working directory, so the dll must sit there
  /// at run time.
  /// </summary>
  private const string SCANIFC_DLL = ".\\scanifc-mt.dll";

  /// <summary>
  /// Retrieve the current library version
  /// </summary>
  /// <param name="major">X part of version X.Y.Z</param>
  /// <param name="minor">Y part of version X.Y.Z</param>
  /// <param name="build">Z part of version X.Y.Z</param>
  /// <returns>E_OK if successful</returns>
  [DllImport(SCANIFC_DLL, EntryPoint = "scanifc_get_library_version", CallingConvention = CallingConvention.Cdecl)]
  internal static extern int GetLibraryVersion(
      out ushort major, out ushort minor, out ushort build);

  /// <summary>
  /// Close an instance of point3dstream
  /// </summary>
  /// <param name="handle">Instance of point3dstream</param>
  /// <returns>E_OK if successful</returns>
  [DllImport(SCANIFC_DLL, EntryPoint = "scanifc_point3dstream_close", CallingConvention = CallingConvention.Cdecl)]
  internal static extern int Close(nint handle);

  /// <summary>
  /// Retrieve the library build version and tag.
  /// </summary>
  /// <param name="buildVersion">Pointer to build version string</param>
  /// <param name="buildTag">Pointer to build tag string</param>
  /// <returns>E_OK if successful</returns>
  [DllImport(SCANIFC_DLL, EntryPoint = "scanifc_get_library_info", CallingConvention = CallingConvention.Cdecl)]
  internal static extern int GetLibraryInfo(out nint buildVersion,
      out nint buildTag);

  /// <summary>
  /// Retrieve the last occured error in a human readable text form.
  /// </summary>
  /// <param name="buffer">Buffer to write the message to</param>
  /// <param name="bufSize">Size of the buffer</param>
  /// <param name="msgSize">Size of the message</param>
  /// <returns>E_OK if successful</returns>
  [DllImport(SCANIFC_DLL, EntryPoint = "scanifc_get_last_error", CallingConvention = CallingConvention.Cdecl)]
  internal static extern int GetLastError(nint buffer,
      uint bufSize, out uint msgSize);

  /// <summary>
  /// Open a new point3dstream instance
  /// </summary>
  /// <param name="uri">Resource locator for point3dstream</param>
  /// <param name="gpsTime">either SI_GPS_TIME or SI_LOCAL_TIME</param>
  /// <param name="handle">Handle for the point3dstream</param>
  /// <returns>E_OK if successful</returns>
  [DllImport(SCANIFC_DLL, EntryPoint = "scanifc_point3dstream_open", CallingConvention = CallingConvention.Cdecl)]
  internal static extern int OpenStream(string uri,
      int gpsTime, out nint handle);

  /// <summary>
  /// Open a new point3dstream instance
  /// </summary>
  /// <param name="uri">Resource locator for point3dstream</param>
  /// <param name="gpsTime">either SI_GPS_TIME or SI_LOCAL_TIME</param>
  /// <param name="log">URL for logging</param>
  /// <param name="handle">Handle for the point3dstream</param>
  /// <returns>E_OK if successful</returns>
  [DllImport(SCANIFC_DLL, EntryPoint = "scanifc_point3dstream_open_with_logging", CallingConvention = CallingConvention.Cdecl)]
  internal static extern int OpenStreamWithLogging(string uri,
      int gpsTime, string log, out nint handle);

  /// <summary>
  /// Acquire N points from the current measurement or stream.
  /// </summary>
  /// <param name="handle">Handle for the point3dstream</param>
  /// <param name="numPoints">Requested total number of measurements</param>
  /// <param name="xyzBuffer">Managed buffer into which point coordinates are read</param>
  /// <param name="attBuffer">Managed buffer into which point attributes are read</param>
  /// <param name="tBuffer">Managed buffer into which point times are read</param>
  /// <param name="receivedPoints">Number of received points</param>
  /// <param name="eof">End of stream flag</param>
  /// <returns>E_OK if successful</returns>
  /// <remarks>
  /// Clears the output vector prior to geting new measurements; if the
  /// destination contains measurements, they are overwritten
  /// </remarks>
  [DllImport(SCANIFC_DLL, EntryPoint = "scanifc_point3dstream_read", CallingConvention = CallingConvention.Cdecl)]
  internal static extern unsafe int Read(nint handle, uint numPoints,
      RXPLaserFile.PointCoords* xyzBuffer, RXPLaserFile.PointAttribs* attBuffer,
      ulong* tBuffer, out uint receivedPoints, out int eof);

  /// <summary>
  /// Acquire N points from the current measurement or stream.
  /// </summary>
  /// <param name="handle">Handle for the point3dstream</param>
  /// <param name="numPoints">Requested total number of measurements</param>
  /// <param name="xyzBuffer">Buffer into which point coordinates are read</param>
  /// <param name="attBuffer">Buffer into which point attributes are read</param>
  /// <param name="tBuffer">Buffer into which point times are read</param>
  /// <param name="receivedPoints">Number of received points</param>
  /// <param name="eof">End of stream flag</param>
  /// <returns>E_OK if successful</returns>
  /// <remarks>
  /// Clears the output vector prior to geting new measurements; if the
  /// destination contains measurements, they are overwritten. Use the NULL
  /// pointer when passing this function values that should be skipped.
  /// </remarks>
  [DllImport(SCANIFC_DLL, EntryPoint = "scanifc_point3dstream_read", CallingConvention = CallingConvention.Cdecl)]
  internal static extern unsafe int Read(nint handle, uint numPoints,
    RXPStream.PointCoords* xyzBuffer, RXPStream.PointAttribs* attBuffer,
    ulong* tBuffer, out uint receivedPoints, out int eof);

  /// <summary>
  /// Acquire a single point from the current measurement or stream.
  /// </summary>
  /// <param name="handle">Handle for the point3dstream</param>
  /// <param name="numPoints">Number of points (should be 1)</param>
  /// <param name="xyz">Point coordinates</param>
  /// <param name="att">Point attributes</param>
  /// <param name="time">Point time</param>
  /// <param name="receivedPoints">Number of received points</param>
  /// <param name="eof">End of stream flag</param>
  /// <returns>E_OK if successful</returns>
  [DllImport(SCANIFC_DLL, EntryPoint = "scanifc_point3dstream_read", CallingConvention = CallingConvention.Cdecl)]
  internal static extern int ReadSingle(nint handle, uint numPoints,
      out RXPLaserFile.PointCoords xyz,
      out RXPLaserFile.PointAttribs att, out ulong time,
      out uint receivedPoints, out int eof);
}
