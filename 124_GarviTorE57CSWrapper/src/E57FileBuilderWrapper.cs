/*
 * Wraps a native E57 file builder, reached through P/Invoke, in a managed class that writes
 * point-cloud scans and images into one E57 file. The constructor creates the native builder and
 * gives it two callbacks that forward native messages to the supplied Logger, and every later
 * native call passes that builder handle back. Callers are expected to call OpenWriter, then any
 * number of Write calls for scans or images, then CloseWriter, then Dispose. A scan Write creates
 * the next scan, sends each enabled data channel through a private setter that turns the native
 * boolean result into an error message, and only then writes the scan. Colour data is copied into
 * unmanaged memory whose pointers are kept in a field and freed before the next colour upload, on
 * a successful close, or on disposal.
 */
using System;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using GarviTor.CSWrapperUtilities;
using GarviTor.General.Logging;
using GarviTor.Utilities.FileHandling;

namespace GarviTor.E57.CSWrapper
{
    /// <summary>
    /// Owns one native builder handle for its whole lifetime. Public methods report a native step
    /// that returns false by returning false themselves and filling errorMessage.
    /// </summary>
    public class E57FileBuilderWrapper : IDisposable
    {
        /// <summary>
        /// Every DllImport below binds to this single native library, which is named by a relative
        /// path.
        /// </summary>
        private const string DllPath = "./GarviTor.E57.IOWrapper.dll";

        /// <summary>
        /// Each scan setter joins this prefix to a short channel name. For example, an intensity
        /// failure reads "Failed to set E57 scan header properties: Intensity.".
        /// </summary>
        private const string s_ScanHeaderErrorMessagePrefix = "Failed to set E57 scan header properties";
        /// <summary>
        /// Each image setter joins this prefix to a field name, for example "Failed to set image
        /// properties: Name".
        /// </summary>
        private const string s_ImageErrorMessagePrefix = "Failed to set image properties";

        /// <summary>
        /// Opaque handle returned by CreateE57FileBuilder. IntPtr.Zero means no builder exists or
        /// it has already been released, and Dispose checks for this before releasing.
        /// </summary>
        private IntPtr m_E57FileBuilder;
        /// <summary>
        /// Receives this wrapper's own progress and warning messages, and is also the target of the
        /// two native callbacks.
        /// </summary>
        private Logger m_Logger;

        /// <summary>
        /// Pointer array produced by marshalling the current scan's colours into unmanaged memory.
        /// Each colour upload frees the previous block before replacing it, and CloseWriter (on
        /// success) and Dispose free it again.
        /// </summary>
        private IntPtr[] m_MarshalledRgbs;

        /// <summary>
        ///     Flags if each instance of a scan pointcloud's colour has errors
        /// </summary>
        private E57DataInvalidState[] m_ColourInvalidStates;

        /// <summary>
        /// Delegates bound to the logger's Info and Error methods. The two MessageReporter fields
        /// below are built from their Invoke methods.
        /// </summary>
        private Action<string> m_LoggerInfo;
        private Action<string> m_LoggerError;

        /// <summary>
        /// Holding the callbacks in fields keeps them reachable for the wrapper's lifetime. A
        /// delegate marshalled as a function pointer must not be garbage-collected while native
        /// code may still call it.
        /// </summary>
        private MessageReporter m_InfoMessageReporter;
        private MessageReporter m_ErrorMessageReporter;


        /// <summary>
        ///     An array of x values for each object in the point cloud in metres from left to right horizontally.
        ///     Where the x axis is pointing away from the scanner body. Will be not be set if cartesian points is empty.
        /// </summary>
        private double[] m_XValues;

        /// <summary>
        ///     An array of y values for each object in the point cloud in metres from left to right horizontally.
        ///     Where positive values are right when viewing scanner from behind. Will be not be set if cartesian points is empty.
        /// </summary>
        private double[] m_YValues;

        /// <summary>
        ///     An array of z values for each object in the point cloud in metres from front to back horizontally.
        ///     Where the z axis is pointing up. Will be not be set if cartesian points is empty.
        /// </summary>
        private double[] m_ZValues;


        /// <summary>
        ///     Flags if each instance of a scan pointcloud's cartesian coordinates have errors
        /// </summary>
        private E57CoordinateInvalidState[] m_CartesianInvalidStates;

        /// <summary>
        /// Range per point for the current scan. Like the other channel arrays, this field keeps a
        /// reference to the last array handed to the native builder until the next scan overwrites
        /// it.
        /// </summary>
        private double[] m_SphericalRange;

        /// <summary>
        /// Azimuth per point, paired by index with the range and elevation arrays.
        /// </summary>
        private double[] m_SphericalAzimuth;

        /// <summary>
        /// Elevation per point, paired by index with range and azimuth.
        /// </summary>
        private double[] m_SphericalElevation;

        /// <summary>
        ///     Flags if each instance of a scan pointcloud's spherical coordinates have errors
        /// </summary>
        private E57CoordinateInvalidState[] m_SphericalInvalidStates;

        /// <summary>
        /// Subset of point indices sent for the current scan. In Write, the same subset also
        /// selects which colour entries are marshalled.
        /// </summary>
        private int[] m_IndicesToUse;

        /// <summary>
        ///     The surface reflectance intensity value from 0 (black) to 1 (white)
        /// </summary>
        private ushort[] m_Intensity;

        /// <summary>
        ///     Flags if each instance of a scan pointcloud's intensity has errors
        /// </summary>
        private E57DataInvalidState[] m_IntensityInvalidStates;

        /// <summary>
        ///     An array of timestamps in GPS time (in seconds)
        ///     where each element in the array corresponds to a unique timestamp for a point in the point cloud.
        ///     E.g. GpsTime[0] is the timestamp of Points[0] and GpsTime[1] is the timestamp of Points[1].
        ///     Will be not be set if GPS time is empty.
        /// </summary>
        private double[] m_GpsTime;

        /// <summary>
        ///     Flags if each instance of a scan pointcloud's time stamp have errors
        /// </summary>
        private E57DataInvalidState[] m_TimeInvalidStates;

        /// <summary>
        ///     An array of x values for each normal in the point cloud in metres from left to right horizontally.
        ///     Where the x axis is pointing away from the scanner body. Will be not be set if cartesian points is empty.
        /// </summary>
        private double[] m_XNormals;

        /// <summary>
        ///     An array of y values for each normal in the point cloud in metres from left to right horizontally.
        ///     Where positive values are right when viewing scanner from behind. Will be not be set if cartesian points is empty.
        /// </summary>
        private double[] m_YNormals;

        /// <summary>
        ///     An array of z values for each normal in the point cloud in metres from front to back horizontally.
        ///     Where the z axis is pointing up. Will be not be set if cartesian points is empty.
        /// </summary>
        private double[] m_ZNormals;

        /// <summary>
        /// Row index per point. The row and column at the same position together give one point's
        /// grid cell.
        /// </summary>
        private int[] m_RowIndices;

        /// <summary>
        /// Column index per point, read at the same positions as the row array when duplicates are
        /// counted.
        /// </summary>
        private int[] m_ColumnIndices;


        /// <summary>
        /// Creates the native builder and registers the info and error callbacks. The returned
        /// handle is the first argument to every other import.
        /// </summary>
        [DllImport(DllPath, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode, ExactSpelling = true)]
        private static extern IntPtr CreateE57FileBuilder([MarshalAs(UnmanagedType.FunctionPtr)] MessageReporter infoReporter,
                                                          [MarshalAs(UnmanagedType.FunctionPtr)] MessageReporter errorReporter);

        /// <summary>
        /// Releases the native builder. This is called only from Dispose(bool), which zeroes the
        /// field afterwards so the same handle is not released a second time.
        /// </summary>
        [DllImport(DllPath, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode, ExactSpelling = true)]
        private static extern void DisposeE57FileBuilder(IntPtr instance);
        
        /// <summary>
        /// The three text values are marshalled as null-terminated ANSI strings, and the call
        /// returns nothing.
        /// </summary>
        [DllImport(DllPath, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi, ExactSpelling = true)]
        private static extern void SetGlobalSensorMetaData(IntPtr instance,
                                                          [MarshalAs(UnmanagedType.LPStr)] string sensorVendor,
                                                          [MarshalAs(UnmanagedType.LPStr)] string sensorModel,
                                                          [MarshalAs(UnmanagedType.LPStr)] string sensorSerialNumber);

        /// <summary>
        /// A bool return without MarshalAs is marshalled as a four-byte Win32 BOOL, and this holds
        /// for every bool-returning import here.
        /// </summary>
        [DllImport(DllPath, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi, ExactSpelling = true)]
        private static extern bool OpenWriter(IntPtr instance, [MarshalAs(UnmanagedType.LPStr)] string outputFilePath);

        /// <summary>
        /// Sizes the next scan. In Write this call comes before any channel is set.
        /// </summary>
        [DllImport(DllPath, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode, ExactSpelling = true)]
        private static extern bool CreateNextScan(IntPtr instance, [MarshalAs(UnmanagedType.I4)] int pointCount);

        /// <summary>
        /// Each array crosses as a bare pointer to doubles with no length argument. The only point
        /// count in this interface is the one given to CreateNextScan. [In] means the data is
        /// marshalled to native code only.
        /// </summary>
        [DllImport(DllPath, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode, ExactSpelling = true)]
        private static extern bool SetCartesianPoints(IntPtr instance,
                                                      [In] [MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.R8)] double[] xValues,
                                                      [In] [MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.R8)] double[] yValues,
                                                      [In] [MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.R8)] double[] zValues);

        /// <summary>
        /// Same layout as the Cartesian triple: three parallel double arrays with no lengths
        /// attached.
        /// </summary>
        [DllImport(DllPath, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode, ExactSpelling = true)]
        private static extern bool SetSphericalPoints(IntPtr instance,
                                                      [In] [MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.R8)] double[] range,
                                                      [In] [MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.R8)] double[] azimuth,
                                                      [In] [MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.R8)] double[] elevation);

        /// <summary>
        /// Index subset as a bare pointer to 32-bit ints, again without a length.
        /// </summary>
        [DllImport(DllPath, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode, ExactSpelling = true)]
        private static extern bool SetIndicesToUse(IntPtr instance, [In] [MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.I4)] int[] indicesToUse);

        /// <summary>
        /// Arrays of enums without MarshalAs go across as a pointer to their underlying integer
        /// values. The same applies to the other invalid-state imports.
        /// </summary>
        [DllImport(DllPath, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi, ExactSpelling = true)]
        private static extern bool SetSphericalInvalidStateField(IntPtr instance,
                                                                 E57CoordinateInvalidState[] states);

        [DllImport(DllPath, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi, ExactSpelling = true)]
        private static extern bool SetCartesianInvalidStateField(IntPtr instance,
                                                                 E57CoordinateInvalidState[] states);

        /// <summary>
        /// The scan name is marshalled as an ANSI string.
        /// </summary>
        [DllImport(DllPath, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi, ExactSpelling = true)]
        private static extern bool SetScanName(IntPtr instance, [MarshalAs(UnmanagedType.LPStr)] string imageName);

        /// <summary>
        /// One double for the whole scan, sent only alongside Cartesian points.
        /// </summary>
        [DllImport(DllPath, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi, ExactSpelling = true)]
        private static extern bool SetPointScalarValue(IntPtr instance, double scalarValue);

        /// <summary>
        /// Normals use the same three-parallel-array layout as the Cartesian points.
        /// </summary>
        [DllImport(DllPath, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode, ExactSpelling = true)]
        private static extern bool SetScanNormals(IntPtr instance,
                                                  [In] [MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.R8)] double[] xNormals,
                                                  [In] [MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.R8)] double[] yNormals,
                                                  [In] [MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.R8)] double[] zNormals);

        /// <summary>
        /// Intensity values are 16-bit unsigned integers, marshalled as a bare pointer.
        /// </summary>
        [DllImport(DllPath, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode, ExactSpelling = true)]
        private static extern bool SetScanIntensity(IntPtr instance, [In] [MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.U2)] ushort[] intensity);

        [DllImport(DllPath, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi, ExactSpelling = true)]
        private static extern bool SetIntensityInvalidStateField(IntPtr instance,
                                                                 E57DataInvalidState[] states);

        /// <summary>
        /// Colour is passed as an array of pointers into unmanaged memory built by InterOpUtils,
        /// not as the managed ushort arrays.
        /// </summary>
        [DllImport(DllPath, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode, ExactSpelling = true)]
        private static extern bool SetScanRGB(IntPtr instance, IntPtr[] rGB);

        [DllImport(DllPath, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi, ExactSpelling = true)]
        private static extern bool SetColourInvalidStateField(IntPtr instance,
                                                              E57DataInvalidState[] states);

        /// <summary>
        /// GPS times as a bare pointer to doubles, one per point.
        /// </summary>
        [DllImport(DllPath, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode, ExactSpelling = true)]
        private static extern bool SetScanTime(IntPtr instance, [In] [MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.R8)] double[] time);

        [DllImport(DllPath, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi, ExactSpelling = true)]
        private static extern bool SetTimeStampInvalidStateField(IntPtr instance,
                                                                 E57DataInvalidState[] states);

        /// <summary>
        /// Takes only the handle and sets a flag on the current scan.
        /// </summary>
        [DllImport(DllPath, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi, ExactSpelling = true)]
        private static extern bool IncludeInvalidTimeStampsInBounds(IntPtr instance);

        /// <summary>
        /// orderByColumn crosses as a default-marshalled four-byte bool after the two index arrays.
        /// </summary>
        [DllImport(DllPath, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode, ExactSpelling = true)]
        private static extern bool SetScanRowColumn(IntPtr instance,
                                                    [In] [MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.I4)] int[] rowIndices,
                                                    [In] [MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.I4)] int[] columnIndices,
                                                    bool orderByColumn);

        /// <summary>
        /// Translation of the current scan as three doubles.
        /// </summary>
        [DllImport(DllPath, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode, ExactSpelling = true)]
        private static extern bool SetScanTranslation(IntPtr instance, double x, double y, double z);

        /// <summary>
        /// Rotation quaternion with the scalar part W first, then X, Y, Z.
        /// </summary>
        [DllImport(DllPath, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode, ExactSpelling = true)]
        private static extern bool SetScanRotation(IntPtr instance, double qW, double qX, double qY, double qZ);

        /// <summary>
        /// Six doubles in the order range min, range max, elevation min, elevation max, azimuth
        /// start, azimuth end. The private wrapper and Write keep this same order.
        /// </summary>
        [DllImport(DllPath, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode, ExactSpelling = true)]
        private static extern bool OverrideSphericalBounds(IntPtr instance,
                                                           double rangeMinimum,
                                                           double rangeMaximum,
                                                           double elevationMinimum,
                                                           double elevationMaximum,
                                                           double azimuthStart,
                                                           double azimuthEnd);

        /// <summary>
        /// Row and column bounds as four ints: row min, row max, column min, column max.
        /// </summary>
        [DllImport(DllPath, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode, ExactSpelling = true)]
        private static extern bool OverrideStructuredRowColumnIndexBounds(IntPtr instance, int rowMinimum, int rowMaximum, int columnMinimum, int columnMaximum);

        /// <summary>
        /// Intensity bounds use the same 16-bit unsigned type as the intensity values.
        /// </summary>
        [DllImport(DllPath, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode, ExactSpelling = true)]
        private static extern bool SetIntensityBounds(IntPtr instance, ushort minimum, ushort maximum);

        /// <summary>
        /// Colour bounds, also 16-bit unsigned.
        /// </summary>
        [DllImport(DllPath, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode, ExactSpelling = true)]
        private static extern bool SetColourBounds(IntPtr instance, ushort minimum, ushort maximum);

        /// <summary>
        /// Commits the current scan once its channels have been set.
        /// </summary>
        [DllImport(DllPath, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode, ExactSpelling = true)]
        private static extern bool WriteScan(IntPtr instance);

        /// <summary>
        /// The string has no MarshalAs, so CharSet.Ansi makes the path an ANSI string. This returns
        /// nothing, so a failure here cannot be reported.
        /// </summary>
        [DllImport(DllPath, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi, ExactSpelling = true)]
        private static extern void CreateNextImage(IntPtr instance, string imagePath, bool linkToLastScan);

        /// <summary>
        /// ANSI string taken from the CharSet, as for the description below.
        /// </summary>
        [DllImport(DllPath, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi, ExactSpelling = true)]
        private static extern bool SetImageName(IntPtr instance, string imageName);

        [DllImport(DllPath, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi, ExactSpelling = true)]
        private static extern bool SetImageDescription(IntPtr instance, string imageDescription);

        /// <summary>
        /// Acquisition time is a single double for the current image.
        /// </summary>
        [DllImport(DllPath, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode, ExactSpelling = true)]
        private static extern bool SetImageAcquisitionTime(IntPtr instance, double acquisitionTime);

        /// <summary>
        /// Image translation, with the same layout as the scan translation.
        /// </summary>
        [DllImport(DllPath, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode, ExactSpelling = true)]
        private static extern bool SetImageTranslation(IntPtr instance, double x, double y, double z);

        /// <summary>
        /// Image rotation quaternion, scalar part first.
        /// </summary>
        [DllImport(DllPath, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode, ExactSpelling = true)]
        private static extern bool SetImageRotation(IntPtr instance, double qW, double qX, double qY, double qZ);

        /// <summary>
        /// Commits the current image.
        /// </summary>
        [DllImport(DllPath, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode, ExactSpelling = true)]
        private static extern bool WriteImage(IntPtr instance);

        /// <summary>
        /// The StringBuilder is a caller-allocated buffer that the native call fills.
        /// uuidBufferSize gives its capacity.
        /// </summary>
        [DllImport(DllPath, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi, ExactSpelling = true)]
        private static extern bool GetLastScanUUID(IntPtr instance, StringBuilder uuid, Int32 uuidBufferSize);

        /// <summary>
        /// Finishes the file. Only the handle is passed.
        /// </summary>
        [DllImport(DllPath, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode, ExactSpelling = true)]
        private static extern bool CloseWriter(IntPtr instance);



        /// <summary>
        /// Signature native code uses to call back. The message arrives as an ANSI char pointer and
        /// is converted to a managed string.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void MessageReporter([MarshalAs(UnmanagedType.LPStr)] string message);


        /// <summary>
        ///     Constructor which creates and object which can be used for
        ///     writing E57 files.
        /// </summary>
        public E57FileBuilderWrapper(Logger logger)
        {
            // Starting from IntPtr.Zero means Dispose treats the wrapper as having no native
            // builder until the create call below returns.
            m_E57FileBuilder = IntPtr.Zero;
            m_Logger = logger;

            m_LoggerInfo = m_Logger.Info;
            m_LoggerError = m_Logger.Error;

            // Wrapping Invoke gives delegates of the MessageReporter type, which carries the Cdecl
            // function-pointer attribute needed for marshalling.
            m_InfoMessageReporter = m_LoggerInfo.Invoke;
            m_ErrorMessageReporter = m_LoggerError.Invoke;

            // From here on, native info and error messages reach the logger through the two
            // reporters.
            m_E57FileBuilder = CreateE57FileBuilder(m_InfoMessageReporter, m_ErrorMessageReporter);
        }

        /// <summary>
        /// Destructor is called after garbage collection this means the
        /// NonPagedMemory released the memory when it is destructed.
        /// </summary>
        ~E57FileBuilderWrapper()
        {
            // Finalizer path. Passing false skips SuppressFinalize, but the native handle and the
            // colour memory are still released.
            Dispose(false);
        }

        public void SetGlobalSensorMetaData(string sensorVendor, string sensorModel, string sensorSerialNumber)
        {
            // Goes straight to the native call, which returns nothing, so a failure cannot be
            // reported to the caller.
            SetGlobalSensorMetaData(m_E57FileBuilder, sensorVendor, sensorModel, sensorSerialNumber);
        }
        
        /// <summary>
        ///     Open the writer and prepare to write E57 file header.
        /// </summary>
        public bool OpenWriter(string outputFilePath, out string errorMessage)
        {
            // The output file's folder is created first. If that fails, the folder helper's own
            // errorMessage is returned unchanged and the native writer is never opened.
            if (!FolderUtilities.CreateFolderForFile(outputFilePath, Path.GetFileName(outputFilePath), out errorMessage))
            {
                return false;
            }

            // A native failure replaces the message with a fixed text, because the import returns
            // only a bool.
            if (!OpenWriter(m_E57FileBuilder, outputFilePath))
            {
                errorMessage = "Failed to create the E57 Writer";
                return false;
            }

            errorMessage = string.Empty;
            return true;
        }

        /// <summary>
        ///     Writes an E57 scan to the opened E57 file. Every point can contain:
        ///     • cartesian coordinates (x, y and z)
        ///     • spherical coordinates (range, azimuth and elevation)
        ///     • intensity („.SetIntensityBounds) note: 0 (black) to 1 (white)
        ///     • row and column index for structured files
        ///     • RGB Colour („.SetColourBounds)
        ///     • GPS time stamp (×.
        /// </summary>
        /// <param name="scan">The scan data that will be written to the file.</param>
        public bool Write(E57Scan scan, out string errorMessage)
        {
            // The scan must exist before any channel is set. Any false return from here on skips
            // WriteScan at the end, so nothing is committed for this scan by this call.
            if (!CreateNextScan(scan.PointCount, out errorMessage))
            {
                return false;
            }

            // Only XValues is tested for null; Y and Z are passed as they are. The point scalar
            // value and the Cartesian invalid states are sent only inside this branch.
            if (scan.WriteCartesianPoints && scan.PointCloudData.XValues != null)
            {
                if (!SetCartesianPoints(scan.PointCloudData.XValues, scan.PointCloudData.YValues, scan.PointCloudData.ZValues, out errorMessage))
                {
                    return false;
                }

                if (!SetPointScalarValue(scan.ScalarValue, out errorMessage))
                {
                    return false;
                }

                // Invalid states are optional. When they are null the step is skipped rather than
                // failed.
                if (scan.PointCloudData.CartesianInvalidStates != null && !SetCartesianInvalidStateField(scan.PointCloudData.CartesianInvalidStates, out errorMessage))
                {
                    return false;
                }
            }

            // Only the range array is tested for null; azimuth and elevation are passed as they
            // are.
            if (scan.WriteSphericalPoints && scan.PointCloudData.SphericalRange != null)
            {
                if (!SetSphericalPoints(scan.PointCloudData.SphericalRange, scan.PointCloudData.SphericalAzimuth, scan.PointCloudData.SphericalElevation, out errorMessage))
                {
                    return false;
                }

                if (scan.PointCloudData.SphericalInvalidStates != null && !SetSphericalInvalidStateField(scan.PointCloudData.SphericalInvalidStates, out errorMessage))
                {
                    return false;
                }
            }

            // The index subset is sent whenever it is present, whichever channels are enabled. It
            // is sent again for colour marshalling further down.
            if (scan.PointIndicesToWrite != null && !SetIndicesToUse(scan.PointIndicesToWrite, out errorMessage))
            {
                return false;
            }

            if (scan.ScanName != null && !SetScanName(scan.ScanName, out errorMessage))
            {
                return false;
            }

            // With a pose, translation is always sent. Rotation is sent only when QW has a value,
            // and then QX, QY and QZ are read through .Value as well.
            if (scan.Pose != null)
            {
                if (!SetScanTranslation(scan.Pose.X, scan.Pose.Y, scan.Pose.Z, out errorMessage))
                {
                    return false;
                }

                if (scan.Pose.QW != null)
                {
                    if (!SetScanRotation(scan.Pose.QW.Value, scan.Pose.QX.Value, scan.Pose.QY.Value, scan.Pose.QZ.Value, out errorMessage))
                    {
                        return false;
                    }
                }
            }
            else
            {
                // Without a pose the scan still gets an explicit zero translation, and no rotation
                // is sent.
                if (!SetScanTranslation(0.0, 0.0, 0.0, out errorMessage))
                {
                    return false;
                }
            }

            // Intensity values, their optional invalid states and the scan's MinimumIntensity and
            // MaximumIntensity bounds are sent together, and only when intensity is written.
            if (scan.WriteIntensity && scan.PointCloudData.Intensity != null)
            {
                if (!SetScanIntensity(scan.PointCloudData.Intensity, out errorMessage))
                {
                    return false;
                }

                if (scan.PointCloudData.IntensityInvalidStates != null && !SetIntensityInvalidStateField(scan.PointCloudData.IntensityInvalidStates, out errorMessage))
                {
                    return false;
                }

                if (!SetIntensityBounds(scan.MinimumIntensity, scan.MaximumIntensity, out errorMessage))
                {
                    return false;
                }
            }

            // GPS time is written only when the flag is set and the time array exists. Its invalid
            // states and the bounds option depend on this branch.
            if (scan.WriteGPSTime && scan.PointCloudData.GpsTime != null)
            {
                if (!SetScanTime(scan.PointCloudData.GpsTime, out errorMessage))
                {
                    return false;
                }

                if (scan.PointCloudData.TimeInvalidStates != null && !SetTimeStampInvalidStateField(scan.PointCloudData.TimeInvalidStates, out errorMessage))
                {
                    return false;
                }

                // IncludeInvalidTimeStampsInBounds only has an effect inside the time branch. It
                // is ignored when no GPS time is written.
                if (scan.IncludeInvalidTimeStampsInBounds && !IncludeInvalidTimeStampsInBounds(out errorMessage))
                {
                    return false;
                }
            }

            if (scan.WriteStructuredIndices && scan.PointCloudData.RowIndices != null)
            {
                // Column ordering is always requested here, and m_Logger is always passed, so the
                // duplicate-index check in SetScanRowColumn runs on every structured write.
                if (!SetScanRowColumn(scan.PointCloudData.RowIndices, scan.PointCloudData.ColumnIndices, true, out errorMessage, m_Logger))
                {
                    return false;
                }

                // The row and column bound override is applied only when structured indices were
                // written.
                if (scan.OverriddenStructuredRowColumnIndexBounds != null)
                {
                    if (!OverrideStructuredRowColumnIndexBounds(scan.OverriddenStructuredRowColumnIndexBounds.RowMinimum, scan.OverriddenStructuredRowColumnIndexBounds.RowMaximum, scan.OverriddenStructuredRowColumnIndexBounds.ColumnMinimum, scan.OverriddenStructuredRowColumnIndexBounds.ColumnMaximum, out errorMessage))
                    {
                        return false;
                    }
                }
            }

            // Only NormalX is tested for null; NormalY and NormalZ are passed as they are.
            if (scan.WriteNormals && scan.PointCloudData.NormalX != null && !SetScanNormals(scan.PointCloudData.NormalX, scan.PointCloudData.NormalY, scan.PointCloudData.NormalZ, out errorMessage))
            {
                return false;
            }

            if (scan.WriteRGB && scan.PointCloudData.RGB != null)
            {
                // Without an index subset every colour entry is marshalled. With a subset, only
                // the listed entries are marshalled, reading scan.PointCount indices.
                if (scan.PointIndicesToWrite == null)
                {
                    if (!SetScanRGB(scan.PointCloudData.RGB, out errorMessage, m_Logger))
                    {
                        return false;
                    }
                }
                else
                {
                    if (!SetScanRGB(scan.PointCloudData.RGB, scan.PointIndicesToWrite, scan.PointCount, out errorMessage, logger: m_Logger, maintainOriginalArraySize: true))
                    {
                        return false;
                    }
                }

                // This still runs when SetScanRGB returned early because no colour value was above
                // zero. In that case the colour invalid states and bounds are sent without colour
                // data.
                if (scan.PointCloudData.ColourInvalidStates != null && !SetColourInvalidStateField(scan.PointCloudData.ColourInvalidStates, out errorMessage))
                {
                    return false;
                }

                if (!SetColourBounds(scan.MinimumColour, scan.MaximumColour, out errorMessage))
                {
                    return false;
                }
            }

            // The spherical bounds override is applied on its own, whether or not
            // WriteSphericalPoints is set.
            if (scan.OverriddenSphericalBounds != null && !OverrideSphericalBounds(scan.OverriddenSphericalBounds.RangeMinimum,
                                                                                   scan.OverriddenSphericalBounds.RangeMaximum,
                                                                                   scan.OverriddenSphericalBounds.ElevationMinimum,
                                                                                   scan.OverriddenSphericalBounds.ElevationMaximum,
                                                                                   scan.OverriddenSphericalBounds.AzimuthStart,
                                                                                   scan.OverriddenSphericalBounds.AzimuthEnd,
                                                                                   out errorMessage))
            {
                return false;
            }

            // The n0 format groups thousands: 1234567 points logs as "1,234,567" under a culture
            // that uses comma separators.
            if (string.IsNullOrEmpty(scan.ScanName))
            {
                m_Logger.Info($"Writing point cloud into E57 file. {scan.PointCount:n0} points.");
            }
            else
            {
                m_Logger.Info($"Writing point cloud into E57 file: {scan.ScanName}, {scan.PointCount:n0} points.");
            }

            // Last step. Its result and message become the result of Write.
            return WriteScan(out errorMessage);
        }


        /// <summary>
        /// Creates the next image linked to the last scan, sets an optional name, description,
        /// acquisition time and pose, then writes it. CreateNextImage returns nothing, so this
        /// first step reports no failure.
        /// </summary>
        public bool Write(E57Image image, out string errorMessage)
        {
            CreateNextImage(image.FilePath, true);

            if (image.ImageName != null && !SetImageName(image.ImageName, out errorMessage))
            {
                return false;
            }

            if (image.ImageDescription != null && !SetImageDescription(image.ImageDescription, out errorMessage))
            {
                return false;
            }

            // Acquisition time is sent only when WriteAcquisitionTime is set, whatever value
            // AcquisitionTime holds.
            if (image.WriteAcquisitionTime && !SetImageAcquisitionTime(image.AcquisitionTime, out errorMessage))
            {
                return false;
            }

            if (image.Pose != null)
            {
                // For images, rotation is sent before translation, the reverse of the scan order.
                // With no pose neither is sent, whereas scans always get a zero translation.
                if (image.Pose.QW != null)
                {
                    if (!SetImageRotation(image.Pose.QW.Value, image.Pose.QX.Value, image.Pose.QY.Value, image.Pose.QZ.Value, out errorMessage))
                    {
                        return false;
                    }
                }

                if (!SetImageTranslation(image.Pose.X, image.Pose.Y, image.Pose.Z, out errorMessage))
                {
                    return false;
                }
            }

            // Logged just before the commit, so the message appears even if WriteImage then fails.
            m_Logger.Info($"Writing image into E57 file: {image.FilePath}");
            return WriteImage(out errorMessage);
        }

        /// <summary>
        /// Colour memory is freed only when the native close succeeds. On failure it stays until
        /// Dispose or the next colour upload.
        /// </summary>
        public bool CloseWriter(out string errorMessage)
        {
            if (!CloseWriter(m_E57FileBuilder))
            {
                errorMessage = "Failed to write E57 file";
                return false;
            }

            // Native close has finished at this point, so the colour pointers are released here
            // rather than kept until Dispose.
            InterOpUtils.FreeMarshalledMemory(ref m_MarshalledRgbs);
            errorMessage = string.Empty;
            return true;
        }

        /// <summary>
        ///     Get the GUID of the last scan created in this E57 file
        /// </summary>
        /// <param name="uuid">The outputted GUID of the last scan created</param>
        /// <param name="errorMessage">The outputted error message if the call fails</param>
        /// <returns>true if successful, false otherwise</returns>
        public bool GetLastScanUUID(out string uuid, out string errorMessage)
        {
            // uuid stays an empty string when the native call fails.
            uuid = "";
            // The builder holds 128 characters, and the same 128 is passed as the buffer size, so
            // the two numbers must change together.
            var stringBuilder = new StringBuilder(128);
            
            if (!GetLastScanUUID(m_E57FileBuilder, stringBuilder, 128))
            {
                errorMessage = "Failed to get the last scan guid";
                return false;
            }
            
            errorMessage = string.Empty;
            uuid = stringBuilder.ToString();
            return true;
        }

        /// <summary>
        /// Calls Dispose(true), which releases the native builder and colour memory and suppresses
        /// the finalizer. On a second call the handle check skips the native release.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
        }

        /// <summary>
        /// Private setters share one pattern: store any array in its field, call the native import
        /// with the handle, turn false into a fixed or prefixed message, and otherwise return an
        /// empty message.
        /// </summary>
        private bool CreateNextScan(int pointCount, out string errorMessage)
        {
            if (!CreateNextScan(m_E57FileBuilder, pointCount))
            {
                errorMessage = "Failed to create next E57 scan";
                return false;
            }

            errorMessage = string.Empty;
            return true;
        }

        private bool SetCartesianPoints(double[] xValues, double[] yValues, double[] zValues, out string errorMessage)
        {
            // Storing the arrays before the call keeps them reachable from the wrapper until the
            // next scan replaces them.
            m_XValues = xValues;
            m_YValues = yValues;
            m_ZValues = zValues;

            if (!SetCartesianPoints(m_E57FileBuilder, m_XValues, m_YValues, m_ZValues))
            {
                errorMessage = $"{s_ScanHeaderErrorMessagePrefix}: Cartesian Points";
                return false;
            }

            errorMessage = string.Empty;
            return true;
        }

        private bool SetSphericalPoints(double[] sphericalRange, double[] sphericalAzimuth, double[] sphericalElevation, out string errorMessage)
        {
            // Same as the Cartesian setter: the three arrays are kept in fields, then sent as
            // parallel pointers.
            m_SphericalRange = sphericalRange;
            m_SphericalAzimuth = sphericalAzimuth;
            m_SphericalElevation = sphericalElevation;

            if (!SetSphericalPoints(m_E57FileBuilder, m_SphericalRange, m_SphericalAzimuth, m_SphericalElevation))
            {
                errorMessage = $"{s_ScanHeaderErrorMessagePrefix}: Spherical Points";
                return false;
            }

            errorMessage = string.Empty;
            return true;
        }

        private bool SetIndicesToUse(int[] indicesToUse, out string errorMessage)
        {
            // The stored subset is the one most recently sent to the native builder.
            m_IndicesToUse = indicesToUse;

            if (!SetIndicesToUse(m_E57FileBuilder, m_IndicesToUse))
            {
                errorMessage = $"{s_ScanHeaderErrorMessagePrefix}: Indices";
                return false;
            }

            errorMessage = string.Empty;
            return true;
        }

        private bool SetScanName(string scanName, out string errorMessage)
        {
            // Strings and scalars are passed straight through and are not stored.
            if (!SetScanName(m_E57FileBuilder, scanName))
            {
                errorMessage = $"{s_ScanHeaderErrorMessagePrefix}: Name";
                return false;
            }

            errorMessage = string.Empty;
            return true;
        }

        private bool SetPointScalarValue(double scalarValue, out string errorMessage)
        {
            if (!SetPointScalarValue(m_E57FileBuilder, scalarValue))
            {
                errorMessage = $"{s_ScanHeaderErrorMessagePrefix}: Point scalar value.";
                return false;
            }

            errorMessage = string.Empty;
            return true;
        }

        private bool SetCartesianInvalidStateField(E57CoordinateInvalidState[] states, out string errorMessage)
        {
            // The state array is kept in a field and then sent; a null array never reaches here,
            // because Write checks for null first.
            m_CartesianInvalidStates = states;

            if (!SetCartesianInvalidStateField(m_E57FileBuilder, m_CartesianInvalidStates))
            {
                errorMessage = $"{s_ScanHeaderErrorMessagePrefix}: Cartesian invalid states.";
                return false;
            }

            errorMessage = string.Empty;
            return true;
        }

        private bool SetSphericalInvalidStateField(E57CoordinateInvalidState[] states, out string errorMessage)
        {
            m_SphericalInvalidStates = states;

            if (!SetSphericalInvalidStateField(m_E57FileBuilder, m_SphericalInvalidStates))
            {
                errorMessage = $"{s_ScanHeaderErrorMessagePrefix}: Spherical invalid states.";
                return false;
            }

            errorMessage = string.Empty;
            return true;
        }

        private bool SetScanNormals(double[] xNormals, double[] yNormals, double[] zNormals, out string errorMessage)
        {
            // Normals follow the same store-then-send pattern as the coordinates.
            m_XNormals = xNormals;
            m_YNormals = yNormals;
            m_ZNormals = zNormals;

            if (!SetScanNormals(m_E57FileBuilder, m_XNormals, m_YNormals, m_ZNormals))
            {
                errorMessage = $"{s_ScanHeaderErrorMessagePrefix}: Point normals.";
                return false;
            }

            errorMessage = string.Empty;
            return true;
        }

        private bool SetScanIntensity(ushort[] intensity, out string errorMessage)
        {
            // Kept in a field; the bounds for these values are sent separately by
            // SetIntensityBounds.
            m_Intensity = intensity;

            if (!SetScanIntensity(m_E57FileBuilder, m_Intensity))
            {
                errorMessage = $"{s_ScanHeaderErrorMessagePrefix}: Intensity.";
                return false;
            }

            errorMessage = string.Empty;
            return true;
        }

        private bool SetIntensityInvalidStateField(E57DataInvalidState[] states, out string errorMessage)
        {
            m_IntensityInvalidStates = states;

            if (!SetIntensityInvalidStateField(m_E57FileBuilder, m_IntensityInvalidStates))
            {
                errorMessage = $"{s_ScanHeaderErrorMessagePrefix}: Intensity invalid states.";
                return false;
            }

            errorMessage = string.Empty;
            return true;
        }


        private bool SetScanRGB(ushort[][] rGB, int[] indicesToWrite, int countOfIndices, out string errorMessage, Logger logger = null, bool maintainOriginalArraySize = false)
        {
            // A null or empty colour array is a failure with its own message, not a silent skip.
            if (rGB is null || rGB.Length == 0)
            {
                errorMessage = $"{s_ScanHeaderErrorMessagePrefix}: RGB array is empty.";
                return false;
            }

            bool allZero = false;

            // Only the listed indices are scanned, and only the first component of each entry.
            // allZero becomes true at the first entry above zero. For example, indices [4, 7] with
            // rGB[4][0] = 0 and rGB[7][0] = 12 set it at i = 1 and stop the loop.
            for (int i = 0; i < countOfIndices; i++)
            {
                int index = indicesToWrite[i];

                if (rGB[index][0] > 0)
                {
                    allZero = true;
                    break;
                }
            }

            // If no listed entry had a first component above zero, a warning is logged and true is
            // returned without marshalling or sending any colour.
            if (!allZero)
            {
                logger.Warning($"{s_ScanHeaderErrorMessagePrefix}: RGB values are all 0.");
                errorMessage = string.Empty;

                return true;
            }

            // The previous colour block is freed before the field is replaced, so only one
            // marshalled block is held at a time.
            InterOpUtils.FreeMarshalledMemory(ref m_MarshalledRgbs);
            // The chosen entries are copied into unmanaged memory. maintainOriginalArraySize is
            // forwarded as given, and Write passes true.
            m_MarshalledRgbs = InterOpUtils.Marshal2Dto1DPtr(rGB, indicesToWrite, countOfIndices, maintainOriginalArraySize);

            if (!SetScanRGB(m_E57FileBuilder, m_MarshalledRgbs))
            {
                errorMessage = $"{s_ScanHeaderErrorMessagePrefix}: RGB.";
                return false;
            }

            errorMessage = string.Empty;
            return true;
        }

        /// <summary>
        /// Full-array variant. It applies the same empty check, first-component scan and early
        /// return, but over every entry. For example, three entries whose first components are 0, 0
        /// and 5 set the flag at i = 2.
        /// </summary>
        private bool SetScanRGB(ushort[][] rGB, out string errorMessage, Logger logger = null)
        {
            if (rGB is null || rGB.Length == 0)
            {
                errorMessage = $"{s_ScanHeaderErrorMessagePrefix}: RGB array is empty.";
                return false;
            }

            bool allZero = false;

            for (int i = 0; i < rGB.Length; i++)
            {
                if (rGB[i][0] > 0)
                {
                    allZero = true;
                    break;
                }
            }

            if (!allZero)
            {
                logger.Warning($"{s_ScanHeaderErrorMessagePrefix}: RGB values are all 0.");
                errorMessage = string.Empty;

                return true;
            }

            InterOpUtils.FreeMarshalledMemory(ref m_MarshalledRgbs);
            // Every entry is marshalled, using rGB.Length as the count.
            m_MarshalledRgbs = InterOpUtils.Marshal2Dto1DPtr(rGB, rGB.Length);

            if (!SetScanRGB(m_E57FileBuilder, m_MarshalledRgbs))
            {
                errorMessage = $"{s_ScanHeaderErrorMessagePrefix}: RGB.";
                return false;
            }

            errorMessage = string.Empty;
            return true;
        }

        private bool SetColourInvalidStateField(E57DataInvalidState[] states, out string errorMessage)
        {
            // Kept in a field, then sent as a pointer to the enum values.
            m_ColourInvalidStates = states;

            if (!SetColourInvalidStateField(m_E57FileBuilder, m_ColourInvalidStates))
            {
                errorMessage = $"{s_ScanHeaderErrorMessagePrefix}: RGB invalid states.";
                return false;
            }

            errorMessage = string.Empty;
            return true;
        }

        private bool SetScanTime(double[] time, out string errorMessage)
        {
            // GPS times are kept in a field, then sent as a bare double pointer.
            m_GpsTime = time;

            if (!SetScanTime(m_E57FileBuilder, m_GpsTime))
            {
                errorMessage = $"{s_ScanHeaderErrorMessagePrefix}: Scan capture time.";
                return false;
            }

            errorMessage = string.Empty;
            return true;
        }

        private bool SetTimeStampInvalidStateField(E57DataInvalidState[] states, out string errorMessage)
        {
            // Timestamp invalid states are stored and sent in the same way as the other state
            // arrays.
            m_TimeInvalidStates = states;

            if (!SetTimeStampInvalidStateField(m_E57FileBuilder, m_TimeInvalidStates))
            {
                errorMessage = $"{s_ScanHeaderErrorMessagePrefix}: Time invalid states.";
                return false;
            }

            errorMessage = string.Empty;
            return true;
        }

        private bool IncludeInvalidTimeStampsInBounds(out string errorMessage)
        {
            // Takes no data. Failure gets its own prefixed message.
            if (!IncludeInvalidTimeStampsInBounds(m_E57FileBuilder))
            {
                errorMessage = $"{s_ScanHeaderErrorMessagePrefix}: Including the invalid timestamps within the bounds.";
                return false;
            }

            errorMessage = string.Empty;
            return true;
        }

        private bool SetScanRowColumn(int[] rowIndices, int[] columnIndices, bool orderByColumn, out string errorMessage, Logger logger = null)
        {
            // Stored before the duplicate check, so the fields are set even when only a warning
            // follows.
            m_RowIndices = rowIndices;
            m_ColumnIndices = columnIndices;

            if (logger != null)
            {
                // Builds (row, column) pairs by position, groups equal pairs, and keeps the groups
                // with more than one member. Positions run over rowIndices.Length and also index
                // columnIndices. For example, rows [0, 0, 1] and columns [5, 5, 2] give one group
                // (0, 5) of size 2.
                var duplicates = Enumerable.Range(0, rowIndices.Length).Select(x => (rowIndices[x], columnIndices[x])).GroupBy(x => x).Where(x => x.Count() > 1).ToList();
                int distinctDuplicatesCount = duplicates.Count();

                if (distinctDuplicatesCount > 0)
                {
                    // The total counts every point in a duplicated group, so the example above
                    // reports 1 set affecting 2 points. Duplicates only cause a warning, and the
                    // indices are still sent.
                    int totalDuplicateCount = duplicates.Sum(x => x.Count());
                    logger.Warning($"E57 scan content: There are {distinctDuplicatesCount:n0} sets of duplicate structured indices, affecting {totalDuplicateCount:n0} points.");
                }
            }

            // orderByColumn is forwarded unchanged after the check.
            if (!SetScanRowColumn(m_E57FileBuilder, m_RowIndices, m_ColumnIndices, orderByColumn))
            {
                errorMessage = $"{s_ScanHeaderErrorMessagePrefix}: Structured point ordering.";
                return false;
            }

            errorMessage = string.Empty;
            return true;
        }

        private bool SetScanTranslation(double x, double y, double z, out string errorMessage)
        {
            // Shared by both pose paths in Write: the real translation and the zero default.
            if (!SetScanTranslation(m_E57FileBuilder, x, y, z))
            {
                errorMessage = $"{s_ScanHeaderErrorMessagePrefix}: Translation offset.";
                return false;
            }

            errorMessage = string.Empty;
            return true;
        }

        private bool SetScanRotation(double qW, double qX, double qY, double qZ, out string errorMessage)
        {
            // Quaternion components are forwarded in W, X, Y, Z order.
            if (!SetScanRotation(m_E57FileBuilder, qW, qX, qY, qZ))
            {
                errorMessage = $"{s_ScanHeaderErrorMessagePrefix}: Rotation offset.";
                return false;
            }

            errorMessage = string.Empty;
            return true;
        }

        private bool OverrideSphericalBounds(double rangeMinimum, double rangeMaximum, double elevationMinimum, double elevationMaximum, double azimuthStart, double azimuthEnd, out string errorMessage)
        {
            // Arguments are forwarded in the same order as the import declares them.
            if (!OverrideSphericalBounds(m_E57FileBuilder, rangeMinimum, rangeMaximum, elevationMinimum, elevationMaximum, azimuthStart, azimuthEnd))
            {
                errorMessage = $"{s_ScanHeaderErrorMessagePrefix}: Overriding Spherical Bounds.";
                return false;
            }

            errorMessage = string.Empty;
            return true;
        }

        private bool OverrideStructuredRowColumnIndexBounds(int rowMinimum, int rowMaximum, int columnMinimum, int columnMaximum, out string errorMessage)
        {
            // Forwarded as given. Write calls this only after structured indices were sent.
            if (!OverrideStructuredRowColumnIndexBounds(m_E57FileBuilder, rowMinimum, rowMaximum, columnMinimum, columnMaximum))
            {
                errorMessage = $"{s_ScanHeaderErrorMessagePrefix}: Overriding Structured Row/Column Index Bounds.";
                return false;
            }

            errorMessage = string.Empty;
            return true;
        }

        private bool SetIntensityBounds(ushort minimum, ushort maximum, out string errorMessage)
        {
            // Minimum and maximum are forwarded as given.
            if (!SetIntensityBounds(m_E57FileBuilder, minimum, maximum))
            {
                errorMessage = $"{s_ScanHeaderErrorMessagePrefix}: Intensity bounds.";
                return false;
            }

            errorMessage = string.Empty;
            return true;
        }

        private bool SetColourBounds(ushort minimum, ushort maximum, out string errorMessage)
        {
            // Colour bounds are forwarded as given.
            if (!SetColourBounds(m_E57FileBuilder, minimum, maximum))
            {
                errorMessage = $"{s_ScanHeaderErrorMessagePrefix}: Colour bounds.";
                return false;
            }

            errorMessage = string.Empty;
            return true;
        }

        /// <summary>
        ///     Write the scan to the E57 file
        /// </summary>
        private bool WriteScan(out string errorMessage)
        {
            // Unlike the header setters, this failure message has no prefix.
            if (!WriteScan(m_E57FileBuilder))
            {
                errorMessage = "Failed to write scan to E57 file";
                return false;
            }

            errorMessage = string.Empty;
            return true;
        }

        private void CreateNextImage(string imagePath, bool linkToLastScan)
        {
            // linkToLastScan is forwarded unchanged, and Write always passes true.
            CreateNextImage(m_E57FileBuilder, imagePath, linkToLastScan);
        }

        private bool SetImageName(string imageName, out string errorMessage)
        {
            // Image setters use the image prefix instead of the scan header prefix.
            if (!SetImageName(m_E57FileBuilder, imageName))
            {
                errorMessage = $"{s_ImageErrorMessagePrefix}: Name";
                return false;
            }

            errorMessage = string.Empty;
            return true;
        }

        private bool SetImageDescription(string imageDescription, out string errorMessage)
        {
            // The description is marshalled as ANSI, like the name.
            if (!SetImageDescription(m_E57FileBuilder, imageDescription))
            {
                errorMessage = $"{s_ImageErrorMessagePrefix}: Description";
                return false;
            }

            errorMessage = string.Empty;
            return true;
        }

        private bool SetImageAcquisitionTime(double acquisitionTime, out string errorMessage)
        {
            // Forwards the single time value for the current image.
            if (!SetImageAcquisitionTime(m_E57FileBuilder, acquisitionTime))
            {
                errorMessage = $"{s_ImageErrorMessagePrefix}: Acquisition time";
                return false;
            }

            errorMessage = string.Empty;
            return true;
        }

        private bool SetImageTranslation(double x, double y, double z, out string errorMessage)
        {
            // Image translation uses the same x, y, z order as scans.
            if (!SetImageTranslation(m_E57FileBuilder, x, y, z))
            {
                errorMessage = $"{s_ImageErrorMessagePrefix}: Translation offset";
                return false;
            }

            errorMessage = string.Empty;
            return true;
        }

        private bool SetImageRotation(double qW, double qX, double qY, double qZ, out string errorMessage)
        {
            // Image rotation uses the same W-first order as scans.
            if (!SetImageRotation(m_E57FileBuilder, qW, qX, qY, qZ))
            {
                errorMessage = $"{s_ImageErrorMessagePrefix}: Rotation offset";
                return false;
            }

            errorMessage = string.Empty;
            return true;
        }

        private bool WriteImage(out string errorMessage)
        {
            // Commits the current image. Failure uses an unprefixed message.
            if (!WriteImage(m_E57FileBuilder))
            {
                errorMessage = "Failed to write image to E57 file";
                return false;
            }

            errorMessage = string.Empty;
            return true;
        }

        /// <summary>
        /// Releases the native builder and the non pageable memory
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            // Zeroing the handle after the release means a later Dispose or the finalizer skips
            // this block.
            if (m_E57FileBuilder != IntPtr.Zero)
            {
                DisposeE57FileBuilder(m_E57FileBuilder);
                m_E57FileBuilder = IntPtr.Zero;
            }

            // Colour memory is freed on both the explicit and the finalizer path.
            InterOpUtils.FreeMarshalledMemory(ref m_MarshalledRgbs);

            // Only the explicit Dispose path suppresses finalization, so after Dispose() the
            // finalizer does not run again.
            if (disposing)
            {
                GC.SuppressFinalize(this);
            }
        }
    }
}
