/*
 * Reads 3DD trailer records, choosing the layout from the header's main trailer ID and the
 * optional fields from its sub ID. ReadTrailer creates a 5x reader for main ID 5 and an 8x reader
 * for main ID 8. Each constructor consumes its record from the current reader position. Each
 * trailer keeps the header so its getters can check the sub ID on every access. Properties a
 * layout lacks fall through to the base getters, which throw _3DDInvaildFormatException.
 */
using System.IO;

namespace PointsLib.FileTypes._3DD {
    internal abstract class _3DDTrailer {
        /// <summary>
        /// Getters read the sub ID from this header on each call, so they agree with what the
        /// constructor read only while the header's sub ID stays unchanged.
        /// </summary>
        protected _3DDHeader _header;

        #region Properties
        internal virtual ushort LineNumber {
            get { throw new _3DDInvaildFormatException(); }
        }

        internal virtual ushort Status {
            get { throw new _3DDInvaildFormatException(); }
        }

        internal virtual uint SyncTimer {
            get { throw new _3DDInvaildFormatException(); }
        }

        internal virtual byte OrientationIndicator {
            get { throw new _3DDInvaildFormatException(); }
        }

        internal virtual byte[] RotationXZ {
            get { throw new _3DDInvaildFormatException(); }
        }

        internal virtual byte[] RotationY {
            get { throw new _3DDInvaildFormatException(); }
        }

        internal virtual byte SyncFlags {
            get { throw new _3DDInvaildFormatException(); }
        }

        internal virtual byte[] LineSyncCounter {
            get { throw new _3DDInvaildFormatException(); }
        }

        internal virtual byte[] LineSyncTimer {
            get { throw new _3DDInvaildFormatException(); }
        }
        #endregion

        #region Constructors
        internal _3DDTrailer(_3DDHeader header) {
            this._header = header;
        }
        #endregion

        #region ReadTrailer
        /// <summary>
        /// Any main trailer ID other than 5 or 8 throws _3DDInvaildFormatException before reading,
        /// so the reader does not move.
        /// </summary>
        internal static _3DDTrailer ReadTrailer(BinaryReader binary_reader, _3DDHeader header) {
            _3DDTrailer trailer;
            switch (header.Main.TrailerIDMain) {
                case 5:
                    trailer = new _3DDTrailer5x(binary_reader, header);
                    break;
                case 8:
                    trailer = new _3DDTrailer8x(binary_reader, header);
                    break;
                default:
                    throw new _3DDInvaildFormatException();
            }
            return trailer;
        }
        #endregion
    }

    /// <summary>
    /// Layout for main ID 5. It has a SyncTimer but does not override SyncFlags or the line sync
    /// values, so those getters throw. Orientation and rotation values exist only for sub ID 2.
    /// </summary>
    internal class _3DDTrailer5x : _3DDTrailer {
        #region Fields
        private ushort _line_number;
        private ushort _status;
        private uint _sync_timer;
        private byte _orientation_indicator;
        private byte[] _rotXZ;
        private byte[] _rotY;
        #endregion

        #region Properties
        internal override ushort LineNumber {
            get { return _line_number; }
        }

        internal override ushort Status {
            get { return _status; }
        }

        internal override uint SyncTimer {
            get { return _sync_timer; }
        }

        internal override byte OrientationIndicator {
            get {
                if (_header.Main.TrailerIDSub is 2)
                    return _orientation_indicator;
                throw new _3DDInvaildFormatException();
            }
        }

        internal override byte[] RotationXZ {
            get {
                if (_header.Main.TrailerIDSub is 2)
                    return _rotXZ;
                throw new _3DDInvaildFormatException();
            }
        }

        internal override byte[] RotationY {
            get {
                if (_header.Main.TrailerIDSub is 2)
                    return _rotY;
                throw new _3DDInvaildFormatException();
            }
        }
        #endregion

        #region Constructors
        /// <summary>
        /// Reads the line number, then the 4-byte sync timer, then the status, 8 bytes in all. Sub
        /// ID 1 then skips 8 bytes without reading them, for 16 in total. Sub ID 2 reads 1 + 3 + 3
        /// more, for 15. Any other sub ID stops at 8.
        /// </summary>
        internal _3DDTrailer5x(BinaryReader binary_reader, _3DDHeader header) : base(header) {
            _line_number = binary_reader.ReadUInt16();
            _sync_timer = binary_reader.ReadUInt32();
            _status = binary_reader.ReadUInt16();
            if (_header.Main.TrailerIDSub is 1)
                binary_reader.BaseStream.Position += 8;
            if (_header.Main.TrailerIDSub is 2) {
                _orientation_indicator = binary_reader.ReadByte();
                _rotXZ = binary_reader.ReadBytes(3);
                _rotY = binary_reader.ReadBytes(3);
            }
        }
        #endregion
    }

    /// <summary>
    /// Layout for main ID 8. It has no 4-byte SyncTimer; instead it holds a flag byte and two
    /// 3-byte arrays kept as raw bytes. Here the orientation and rotation fields come with sub ID
    /// 1, not sub ID 2 as in the 5x layout.
    /// </summary>
    internal class _3DDTrailer8x : _3DDTrailer {
        #region Fields
        private ushort _line_number;
        private ushort _status;
        private byte _sync_flags;
        private byte[] _line_sync_counter;
        private byte[] _line_sync_timer;
        private byte _orientation_indicator;
        private byte[] _rotXZ;
        private byte[] _rotY;
        #endregion

        #region Properties
        internal override ushort LineNumber {
            get { return _line_number; }
        }

        internal override ushort Status {
            get { return _status; }
        }

        internal override byte SyncFlags {
            get { return _sync_flags; }
        }

        internal override byte[] LineSyncCounter {
            get { return _line_sync_counter; }
        }

        internal override byte[] LineSyncTimer {
            get { return _line_sync_timer; }
        }

        internal override byte OrientationIndicator {
            get {
                // Applies the same sub ID test as the constructor, so a trailer read without these
                // fields throws rather than returning zero.
                if (_header.Main.TrailerIDSub is 1)
                    return _orientation_indicator;
                throw new _3DDInvaildFormatException();
            }
        }

        internal override byte[] RotationXZ {
            get {
                if (_header.Main.TrailerIDSub is 1)
                    return _rotXZ;
                throw new _3DDInvaildFormatException();
            }
        }

        internal override byte[] RotationY {
            get {
                if (_header.Main.TrailerIDSub is 1)
                    return _rotY;
                throw new _3DDInvaildFormatException();
            }
        }
        #endregion

        #region Constructors
        /// <summary>
        /// Always reads 2 + 2 + 1 + 3 + 3 = 11 bytes, and sub ID 1 adds 7 more for 18. Other sub
        /// IDs are not rejected and read only the 11.
        /// </summary>
        internal _3DDTrailer8x(BinaryReader binary_reader, _3DDHeader header) : base(header) {
            _line_number = binary_reader.ReadUInt16();
            _status = binary_reader.ReadUInt16();
            _sync_flags = binary_reader.ReadByte();
            _line_sync_counter = binary_reader.ReadBytes(3);
            _line_sync_timer = binary_reader.ReadBytes(3);
            if (_header.Main.TrailerIDSub is 1) {
                _orientation_indicator = binary_reader.ReadByte();
                _rotXZ = binary_reader.ReadBytes(3);
                _rotY = binary_reader.ReadBytes(3);
            }
        }
        #endregion
    }
}
