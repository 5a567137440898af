/*
 * Reads RXP laser scans through a native stream library in groups of up to RECORD_GROUPS_SIZE
 * points. OpenForReading (a local path with the "file:" prefix) or OpenCurrentStream (an "rdtp:"
 * host address) gets a native handle and allocates three parallel buffers. ReadNextGroup pins the
 * buffers, lets the native Read fill coordinates, attributes and times, and turns each filled slot
 * into a PointCloudRecord. EOF reports the flag set by the last read. Close, Dispose and the
 * finalizer release the handle, and native error text comes back through GetStreamError.
 */
using PointsLib.Navigation;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;

namespace PointsLib.FileTypes.RXP
{
    [Serializable]
    internal class RXPException : Exception
    {
        public RXPException(String text) : base(text)
        {
        }
    }

    [LaserFileType(".rxp", typeof(LocalisationLib.FileTypes), "RXP_FILE")]
    public sealed class RXPLaserFile : LaserFile
    {
        /// <summary>
        /// Prefixes placed in front of the address given to the native OpenStream.
        /// </summary>
        internal const String FILE_PROTOCOL = "file:";
        internal const String RDTP_PROTOCOL = "rdtp:";

        /// <summary>
        /// Entry count of each buffer. With the packed layouts that is 12, 16 and 8 bytes per
        /// entry, or about 12, 16 and 8 MiB per buffer.
        /// </summary>
        public const Int32 RECORD_GROUPS_SIZE = 1048576;

        private const String SCANIFC_DLL = ".\\scanifc-mt.dll";
        private const Int32 STR_MAX_LEN = 512;
        private const String EXTENSION = ".rxp";

        /// <summary>
        /// IntPtr.Zero means no open stream. Close checks this, so repeated Close calls do nothing
        /// after the first.
        /// </summary>
        private IntPtr _handle;

        private PointCoords[] _xyzBuffer;
        private PointAttribs[] _attBuffer;
        private UInt64[] _tBuffer;

        /// <summary>
        /// Set only by ReadNextGroup and reset by each open.
        /// </summary>
        private bool _eof;

        private String _protocol;

        /// <summary>
        /// Packed sequential layout: three floats, 12 bytes per point, laid out exactly as the
        /// native Read writes them.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        internal struct PointCoords
        {
            public Single x, y, z;
        };

        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        internal struct PointAttribs
        {
            /// <summary>
            /// 16 bytes per point. ReadNextGroup does not copy backgroundRadiation into the record.
            /// </summary>
            public Single amplitude, reflectance;
            public UInt16 deviation, flags;
            public Single backgroundRadiation;
        };

        public RXPLaserFile(String path) : base(path)
        {
            _eof = false;
            _handle = IntPtr.Zero;
            // Read only by OpenForReading. OpenCurrentStream uses the rdtp prefix instead.
            _protocol = FILE_PROTOCOL;
        }

        ~RXPLaserFile()
        {
            Dispose(false);
        }

        /// <summary>
        /// Creates a file connection and a binary reader ready for reading
        /// </summary>
        public override void OpenForReading()
        {
            if (!System.IO.File.Exists(FilePath))
            { throw new System.IO.FileNotFoundException("File not Found"); }

            _eof = false;

            // A nonzero return is a failure and its message comes from GetStreamError. A zero
            // handle with a zero return is also treated as failure.
            if (UnsafeNativeMethods.OpenStream(_protocol + FilePath, 0, out _handle) != 0) { throw new RXPException(GetStreamError()); }
            if (_handle == IntPtr.Zero) { throw new RXPException("Failed to Open RXP File"); }

            // Buffers are allocated by each open. Until then they are null and ReadNextGroup
            // cannot run.
            _xyzBuffer = new PointCoords[RECORD_GROUPS_SIZE];
            _attBuffer = new PointAttribs[RECORD_GROUPS_SIZE];
            _tBuffer = new UInt64[RECORD_GROUPS_SIZE];
        }

        /// <summary>
        /// Creates a current stream connection and a binary reader ready for reading
        /// </summary>
        public void OpenCurrentStream(String host)
        {
            _eof = false;

            if (UnsafeNativeMethods.OpenStream(RDTP_PROTOCOL + "//" + host + "/FILE file=" + FilePath, 0, out _handle) != 0) { throw new RXPException(GetStreamError()); }
            if (_handle == IntPtr.Zero) { throw new RXPException("Failed to Open RXP File"); }

            _xyzBuffer = new PointCoords[RECORD_GROUPS_SIZE];
            _attBuffer = new PointAttribs[RECORD_GROUPS_SIZE];
            _tBuffer = new UInt64[RECORD_GROUPS_SIZE];
        }

        /// <summary>
        /// Closes the current binary reader, file stream or network stream
        /// </summary>
        public override void Close()
        {
            // Guard against a second native close of the same handle.
            if (_handle == IntPtr.Zero)
                return;

            UnsafeNativeMethods.Close(_handle);
            _handle = IntPtr.Zero;
        }

        /// <summary>
        /// Returns true if the previous ReadNextGroup was at the end of the stream
        /// </summary>
        public override bool EOF()
        {
            return _eof;
        }

        /// <summary>
        /// Reads RECORD_GROUP_SIZE groups of laser points from the file stream
        /// Each record must contain east,north,height and optional echo,intensity data
        /// </summary>
        public override unsafe IReadOnlyList<PointCloudRecord> ReadNextGroup()
        {
            UInt32 pointCount;
            Int32 atEnd;
            Int32 ssError;

            // fixed pins the three arrays so the native call can write into them directly. Taking
            // element 0 requires the buffers to exist.
            fixed (PointCoords* xyzBuffer = &_xyzBuffer[0])
            {
                fixed (PointAttribs* attBuffer = &_attBuffer[0])
                {
                    fixed (UInt64* tBuffer = &_tBuffer[0])
                    {
                        ssError = UnsafeNativeMethods.Read(_handle, RECORD_GROUPS_SIZE, xyzBuffer, attBuffer, tBuffer, out pointCount, out atEnd);
                    }
                }
            }

            // EOF is set only when the native call reports atEnd as 0 and returns no points. The
            // flag is updated before the error check, so a failed read still changes it.
            _eof = (atEnd == 0) && (pointCount == 0);

            if (ssError != 0)
            { throw new RXPException(GetStreamError()); }

            // Every point's time uses the GPS week of the file's last write time plus its own time
            // value.
            var gps_week = FileInfo.LastWriteTimeUtc.UTCToGPSTime();

            // Only the first pointCount slots are used. Times are divided by 1e9, so 1,500,000,000
            // becomes 1.5 s into the week. Echo takes the low two bits of flags, so flags 6 gives
            // echo 2.
            return Enumerable.Range(0, (int)pointCount).Select(i => new PointCloudRecord(_xyzBuffer[i].x, _xyzBuffer[i].y, _xyzBuffer[i].z) { Time = new GPSTime(gps_week.WeekCount, ((double)_tBuffer[i]) / 1e9).ToDateTimeUTC(), Amplitude = _attBuffer[i].amplitude, Reflectance = _attBuffer[i].reflectance, Echo = (LaserEcho)(_attBuffer[i].flags & 0x3), Deviation = _attBuffer[i].deviation }).ToList();
        }

        /// <summary>
        /// Ignores dispose_managed. Close touches only the native handle, so the same path serves
        /// both Dispose and the finalizer.
        /// </summary>
        protected override void Dispose(bool dispose_managed)
        {
            Close();

            GC.SuppressFinalize(this);
        }

        private String GetStreamError()
        {
            // A 512-byte unmanaged buffer receives the native error text, which is read as ANSI.
            // The finally block frees it even if marshalling throws.
            IntPtr s = Marshal.AllocHGlobal(STR_MAX_LEN);
            UInt32 n = 0;

            try
            {
                UnsafeNativeMethods.GetLastError(s, STR_MAX_LEN, out n);

                return Marshal.PtrToStringAnsi(s);
            }
            finally
            {
                Marshal.FreeHGlobal(s);
            }
        }
    }
}
