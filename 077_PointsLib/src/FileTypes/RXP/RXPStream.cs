using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Linq;
using System.IO;

namespace PointsLib.FileTypes.RXP
{
		/// <summary>
	/// Streams points from a laser scanner's internal memory card or
	/// straight off a laser scanner.
	/// </summary>
	/// <remarks>
	/// This is a wrapper around the C scanifc library.
	/// </remarks>
    public class RXPStream : IDisposable
    {
        #region Importing lib members
        /// <summary>
        /// Pack = 1 with sequential layout leaves no padding: three floats make 12 bytes here, and
        /// PointAttribs takes 4+4+2+2+4 = 16 bytes.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        internal struct PointCoords
        {
            public float x;
            public float y;
            public float z;
        }

        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        internal struct PointAttribs
        {
            public float amplitude;
            public float reflectance;
            public UInt16 deviation;
            public UInt16 flags;
            public float backgroundRadiation;
        }
        #endregion

        private const string SCANIFC_DLL = ".\\scanifc-mt.dll";
        /// <summary>
        /// Size in bytes of the unmanaged buffer that receives the native error text in
        /// getStreamError.
        /// </summary>
        private const int STR_MAX_LEN = 512;
        private IntPtr _handle;

        /// <summary>
        /// 2^20 records; at 12 + 16 + 8 bytes per record, the three buffers take 36 MiB per stream
        /// at this size.
        /// </summary>
        public const int DEFAULT_RECORD_GROUPS_SIZE = 1048576;

        private PointCoords[] _xyz_buffer;
        private PointAttribs[] _att_buffer;
        private UInt64[] _t_buffer;

        private bool _eof;

        /// <returns>
        /// Value of the 'eof' flag returned by the last ReadNextGroup() operation.
        /// </returns>
        public bool IsEndReached { get { return _eof; } }

        public object FileInfo { get; private set; }

        private RXPStream(string streampath, int record_group_size)
            :this (streampath, record_group_size, null)
        { }
        /// <summary>
        /// The constructor overwrites this with the caller's group size.
        /// </summary>
        private int _record_group_size = DEFAULT_RECORD_GROUPS_SIZE;
        private bool _is_disposed;
        private string _logging_path;
        /// <summary>
        /// A null or empty logging_path selects the plain open; a nonzero return from either open
        /// throws with the library's error text before any buffer is allocated.
        /// </summary>
        private RXPStream(string streampath, int record_group_size, string logging_path)
        {
            _record_group_size = record_group_size;
            this._eof = false;
            _is_disposed = false;
            if (string.IsNullOrEmpty(logging_path))
            {
                if (UnsafeNativeMethods.OpenStream(streampath, 0, out _handle) != 0)
                    throw new RXPException(getStreamError());                
            }
            else
            {
                if (UnsafeNativeMethods.OpenStreamWithLogging(streampath, 0, logging_path, out _handle) != 0)
                    throw new RXPException(getStreamError());
            }
            _xyz_buffer = new PointCoords[_record_group_size];
            _att_buffer = new PointAttribs[_record_group_size];
            _t_buffer = new UInt64[_record_group_size];

            _logging_path = logging_path;
        }

        /// <summary>
        /// Releases the native handle if Dispose was never called.
        /// </summary>
        ~RXPStream()
        {
            Dispose();
        }

        public void Close()
        {
            // A zero handle means the stream is already closed, so repeated calls return without a
            // native call.
            if (_handle == IntPtr.Zero)
                return;

            UnsafeNativeMethods.Close(_handle);
            _handle = IntPtr.Zero;
        }

        public void Dispose()
        {
            if (!_is_disposed)
            {
                Close();
                _is_disposed = true;
            }
        }

        /// <summary>
        /// Read the next group of points from the stream.
        /// </summary>
        /// <remarks>
        /// The number of point read can be less that the intended
        /// group size, especially at end of the file.
        /// Set DEFAULT_RECORD_GROUPS_SIZE if unsure.
        /// </remarks>
        public IReadOnlyList<ILaserPoint> ReadNextGroup()
        {           
            UInt32 num_points_read;
            int eof, res;
            unsafe
            {
                // fixed pins the arrays so the garbage collector cannot move them while native
                // code writes into them; taking element 0 needs at least one element, which the
                // factories' group-size check or the default size provides.
                fixed (PointCoords* xyz_buf = &_xyz_buffer[0])
                    fixed(PointAttribs* att_buf = &_att_buffer[0])
                        fixed(UInt64* t_buf = &_t_buffer[0])
                            res = UnsafeNativeMethods.Read(_handle, (uint)_record_group_size, xyz_buf, att_buf, t_buf, out num_points_read, out eof);
            }
            _eof = eof == 0 && num_points_read == 0;            
            // A failed read throws here and no points are returned for that call.
            if (res != 0)
                throw new RXPException(getStreamError());

            // ToList copies the buffer contents now; a lazy query would read the buffers only
            // after a later call had overwritten them. flags & 0x3 keeps the two low bits, giving
            // LaserEcho values 0 to 3.
            return Enumerable.Range(0, (int)num_points_read).Select(i => new PointCloudRecord (_xyz_buffer[i].x, _xyz_buffer[i].y, _xyz_buffer[i].z) 
                { 
                    Amplitude = _att_buffer[i].amplitude,
                    Reflectance = _att_buffer[i].reflectance,
                    Echo = (LaserEcho)(_att_buffer[i].flags & 0x3),
                    Deviation = _att_buffer[i].deviation
                }).ToList();
            }

        #region Helpers 

        private string getStreamError()
        {
            // The unmanaged buffer is freed in finally even if the native call or the conversion
            // throws; the text is read as a null-terminated ANSI string.
            IntPtr buf = Marshal.AllocHGlobal(STR_MAX_LEN);
            try
            {
                UInt32 err;
                UnsafeNativeMethods.GetLastError(buf, STR_MAX_LEN, out err);
                return Marshal.PtrToStringAnsi(buf);
            }
            finally
            {
                Marshal.FreeHGlobal(buf);
            }
        }

        /// <summary>
        /// The monitoring and recording addresses differ only by the ?type=mon query; a null host
        /// or a group size below 1 throws before anything is opened.
        /// </summary>
        public static RXPStream CreateForCurrentMonitoringStream(string host, int groupsize)
        {
            if (host == null) throw new ArgumentNullException("host");
            if (groupsize <= 0) throw new ArgumentException("groupsize", "Record group size must be at least 1");
            return new RXPStream("rdtp://" + host + "/current?type=mon", groupsize);
        }

        /// <summary>
        /// Uses the same address as the monitoring factory, but needs a non-empty log file name,
        /// which is passed to the logging open.
        /// </summary>
        public static RXPStream CreateForCurrentMonitoringStreamWithLogging(string host, int groupsize, string file)
        {
            if (host == null) throw new ArgumentNullException("host");
            if (groupsize <= 0) throw new ArgumentException("groupsize", "Record group size must be at least 1");
            if (string.IsNullOrEmpty(file)) throw new ArgumentException("file", "Logging file name cannot be empty.");
            return new RXPStream("rdtp://" + host + "/current?type=mon", groupsize, file);
        }

        public static RXPStream CreateForCurrentRecordingStream(string host, int groupsize)
        {
            if (host == null) throw new ArgumentNullException("host");
            if (groupsize <= 0) throw new ArgumentException("groupsize", "Record group size must be at least 1");
            return new RXPStream("rdtp://" + host + "/current", groupsize);
        }

        public static RXPStream CreateForCurrentRecordingStreamWithLogging(string host, int groupsize, string file)
        {
            if (host == null) throw new ArgumentNullException("host");
            if (groupsize <= 0) throw new ArgumentException("groupsize", "Record group size must be at least 1");
            if (string.IsNullOrEmpty(file)) throw new ArgumentException("file", "Logging file name cannot be empty.");
            return new RXPStream("rdtp://" + host + "/current", groupsize, file);
        }
        
        public static RXPStream CreateForFileStream(string host, string filepath, int groupsize)
        {
            if (host == null) throw new ArgumentNullException("host");
            if (filepath == null) throw new ArgumentNullException("filepath");
            if (groupsize <= 0) throw new ArgumentException("groupsize", "Record group size must be at least 1");
            return new RXPStream("rdtp://" + host + "/FILE file=" + filepath, groupsize);
        }

        /// <summary>
        /// Checks that the local file exists, so a missing file raises FileNotFoundException
        /// instead of a native open error, then opens file:&lt;path&gt; with the default group size
        /// of 1048576 records.
        /// </summary>
        public static RXPStream CreateForFile(string filepath)
        {
            if (filepath == null) throw new ArgumentNullException("filepath");
            if (!File.Exists(filepath))
                throw new FileNotFoundException("File not Found: " + filepath);

            return new RXPStream("file:" + filepath, RXPStream.DEFAULT_RECORD_GROUPS_SIZE);
        }
        #endregion
    }
}
