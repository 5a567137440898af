/*
 * Reads the scanner parameter block of a 3DD file from a BinaryReader and exposes its values
 * through one abstract type. ReadParameters picks a concrete reader by the main parameter ID: 5, 6
 * or 7. Each constructor reads its fields in a fixed order for that layout. The sub ID chooses any
 * extra trailing fields and decides which properties may be read. Properties a layout lacks fall
 * back to the base getters, which throw _3DDInvaildFormatException. The reader must sit at the
 * block's first byte and is left just past the bytes the constructor consumed.
 */
using System.IO;

namespace PointsLib.FileTypes._3DD {
    /// <summary>
    /// Every getter here throws, so a subclass overrides only what its layout holds. For example,
    /// asking a 5x instance for TimeSyncEpochString throws instead of returning a default.
    /// </summary>
    internal abstract class _3DDParameters {
        /// <summary>
        /// This is the sub parameter ID given to ReadParameters. Subclasses check it again in
        /// getters and ToString to gate fields that only some sub IDs read.
        /// </summary>
        protected ushort _subID;
        /// <summary>
        /// Each subclass constructor sets this true as its last step. ToString prints the field
        /// list only when it is true and otherwise falls back to object.ToString.
        /// </summary>
        protected bool _string_flag;

        #region Properties
        internal virtual string SerialNumber {
            get { throw new _3DDInvaildFormatException(); }
        }

        internal virtual float RangeUnit {
            get { throw new _3DDInvaildFormatException(); }
        }

        internal virtual float AngleUnit {
            get { throw new _3DDInvaildFormatException(); }
        }

        internal virtual float TimerUnit {
            get { throw new _3DDInvaildFormatException(); }
        }

        internal virtual ushort LinePerImage {
            get { throw new _3DDInvaildFormatException(); }
        }

        internal virtual byte PolarAngleID {
            get { throw new _3DDInvaildFormatException(); }
        }

        internal virtual byte FreeRun {
            get { throw new _3DDInvaildFormatException(); }
        }

        internal virtual ushort BeamAperture {
            get { throw new _3DDInvaildFormatException(); }
        }

        internal virtual ushort BeamDivergence {
            get { throw new _3DDInvaildFormatException(); }
        }

        internal virtual ushort BeamFocus {
            get { throw new _3DDInvaildFormatException(); }
        }

        internal virtual ushort BeamSeparationLength {
            get { throw new _3DDInvaildFormatException(); }
        }

        internal virtual byte[] FactoryAdjustmentData {
            get { throw new _3DDInvaildFormatException(); }
        }

        internal virtual string TimeSyncEpochString {
            get { throw new _3DDInvaildFormatException(); }
        }

        internal virtual string TimeSyncSourceDesc {
            get { throw new _3DDInvaildFormatException(); }
        }

        internal virtual byte SyncFlags {
            get { throw new _3DDInvaildFormatException(); }
        }
        #endregion

        /// <summary>
        /// Dispatches on the main ID and passes the sub ID through, and the constructor it calls
        /// consumes the whole block from binary_reader. For example, main 6 with sub 0 reads the 6x
        /// layout. Main 4 throws NotImplementedException naming the ID before anything is read.
        /// </summary>
        internal static _3DDParameters ReadParameters(BinaryReader binary_reader, byte parameterIDMain, ushort ParameterIDSub) {
            if (parameterIDMain == 5)
                return new _3DDParameters5x(binary_reader, ParameterIDSub);
            if (parameterIDMain == 6)
                return new _3DDParameters6x(binary_reader, ParameterIDSub);
            if (parameterIDMain == 7)
                return new _3DDParameters7x(binary_reader, ParameterIDSub);
            throw new System.NotImplementedException("parameterIDMain: " + parameterIDMain);
        }
    }

    /// <summary>
    /// Layout for main ID 5. Its field order differs from 6x and 7x: the polar angle ID comes
    /// before lines per image, and the timer unit follows them. Because of that, the three
    /// constructors cannot share one reading sequence.
    /// </summary>
    internal class _3DDParameters5x : _3DDParameters {
        #region Fields
        private string _serial_number;
        private float _range_unit;
        private float _angle_unit;
        private float _time_unit;
        private ushort _lines_per_image;
        private byte _polar_angle_id;
        private byte _free_run;
        private ushort _beam_aperature;
        private ushort _beam_divergence;
        private ushort _beam_focus;
        /// <summary>
        /// Holds whatever ReadBytes returned, which is 112 bytes here or fewer if the stream ended
        /// first. ReadBytes returns a short array instead of throwing.
        /// </summary>
        private byte[] _factory_adjustment_data;
        private ushort _beam_separation_length;
        #endregion

        #region Properties
        internal override string SerialNumber {
            get { return _serial_number; }
        }

        internal override float RangeUnit {
            get { return _range_unit; }
        }

        internal override float AngleUnit {
            get { return _angle_unit; }
        }

        internal override float TimerUnit {
            get { return _time_unit; }
        }

        internal override ushort LinePerImage {
            get { return _lines_per_image; }
        }

        internal override byte PolarAngleID {
            get { return _polar_angle_id; }
        }

        internal override byte FreeRun {
            get { return _free_run; }
        }

        internal override ushort BeamAperture {
            get { return _beam_aperature; }
        }

        internal override ushort BeamDivergence {
            get { return _beam_divergence; }
        }

        internal override ushort BeamFocus {
            get { return _beam_focus; }
        }

        internal override byte[] FactoryAdjustmentData {
            get { return _factory_adjustment_data; }
        }

        internal override ushort BeamSeparationLength {
            get {
                // Only sub ID 1 reads this field, so any other sub ID throws here rather than
                // exposing the unread zero.
                if (_subID is 1)
                    return _beam_separation_length;
                throw new _3DDInvaildFormatException();
            }
        }
        #endregion

        #region Constructors
        /// <summary>
        /// Reads 8 characters, two floats, a byte, a ushort, a float, three ushorts, a byte and
        /// then 112 raw bytes, all little-endian as BinaryReader reads them. With 8 single-byte
        /// characters this comes to 8 + 134 = 142 bytes, plus 2 for sub ID 1.
        /// </summary>
        internal _3DDParameters5x(BinaryReader binary_reader, ushort subID) {
            _subID = subID;
            // ReadChars counts characters, not bytes, so the bytes consumed depend on the reader's
            // encoding. Any NUL padding characters stay in the string.
            _serial_number = new string(binary_reader.ReadChars(8));
            _range_unit = binary_reader.ReadSingle();
            _angle_unit = binary_reader.ReadSingle();
            _polar_angle_id = binary_reader.ReadByte();
            _lines_per_image = binary_reader.ReadUInt16();
            _time_unit = binary_reader.ReadSingle();
            _beam_aperature = binary_reader.ReadUInt16();
            _beam_divergence = binary_reader.ReadUInt16();
            _beam_focus = binary_reader.ReadUInt16();
            _free_run = binary_reader.ReadByte();
            _factory_adjustment_data = binary_reader.ReadBytes(112);
            // The sub ID is checked only after the fixed part, so the sub ID 1 field is read from
            // the end of the block. Any sub ID other than 0 or 1 throws NotImplementedException
            // after the fixed fields have already been consumed.
            switch (_subID) {
                case 0:
                    break;
                case 1:
                    _beam_separation_length = binary_reader.ReadUInt16();
                    break;
                default:
                    throw new System.NotImplementedException("ParameterIDSub: " + _subID);
            }
            // This is set only after every read succeeded. A constructor that throws yields no
            // object, so every instance a caller holds has the flag set.
            _string_flag = true;
        }
        #endregion

        #region ToString
        /// <summary>
        /// Builds one tab-separated name and value per line. BeamSeparationLength is added only for
        /// sub ID 1, which avoids calling its throwing getter.
        /// </summary>
        public override string ToString() {
            if (_string_flag is true) {
                string text = "";
                text += "Parameters\n";
                text += "SerialNumber\t" + this.SerialNumber.ToString() + "\n";
                text += "RangeUnit\t" + this.RangeUnit.ToString() + "\n";
                text += "AngleUnit\t" + this.AngleUnit.ToString() + "\n";
                text += "TimerUnit\t" + this.TimerUnit.ToString() + "\n";
                text += "LinePerImage\t" + this.LinePerImage.ToString() + "\n";
                text += "PolarAngleID\t" + this.PolarAngleID.ToString() + "\n";
                text += "FreeRun \t" + this.FreeRun.ToString() + "\n";
                text += "BeamAperture\t" + this.BeamAperture.ToString() + "\n";
                text += "BeamDivergence\t" + this.BeamDivergence.ToString() + "\n";
                text += "BeamFocus\t" + this.BeamFocus.ToString() + "\n";
                if (_subID is 1)
                    text += "BeanSeparationLength\t" + this.BeamSeparationLength.ToString() + "\n";
                // byte[].ToString returns the array's type name, so this line shows none of the
                // adjustment bytes.
                text += "FactoryAdjustmentData\t" + this.FactoryAdjustmentData.ToString() + "\n";
                return text;
            }
            return base.ToString();
        }
        #endregion
    }

    /// <summary>
    /// Layout for main ID 6: three floats in a row, then lines per image, polar angle ID and free
    /// run, four ushorts including beam separation length, and 274 adjustment bytes. Only sub ID 0
    /// is accepted, so BeamSeparationLength is read on every instance.
    /// </summary>
    internal class _3DDParameters6x : _3DDParameters {
        #region Fields
        private string _serial_number;
        private float _range_unit;
        private float _angle_unit;
        private float _time_unit;
        private ushort _lines_per_image;
        private byte _polar_angle_id;
        private byte _free_run;
        private ushort _beam_aperature;
        private ushort _beam_divergence;
        private ushort _beam_focus;
        private byte[] _factory_adjustment_data;
        private ushort _beam_separation_length;
        #endregion

        #region Properties
        internal override string SerialNumber {
            get { return _serial_number; }
        }

        internal override float RangeUnit {
            get { return _range_unit; }
        }

        internal override float AngleUnit {
            get { return _angle_unit; }
        }

        internal override float TimerUnit {
            get { return _time_unit; }
        }

        internal override ushort LinePerImage {
            get { return _lines_per_image; }
        }

        internal override byte PolarAngleID {
            get { return _polar_angle_id; }
        }

        internal override byte FreeRun {
            get { return _free_run; }
        }

        internal override ushort BeamAperture {
            get { return _beam_aperature; }
        }

        internal override ushort BeamDivergence {
            get { return _beam_divergence; }
        }

        internal override ushort BeamFocus {
            get { return _beam_focus; }
        }

        internal override ushort BeamSeparationLength {
            get { return _beam_separation_length; }
        }

        internal override byte[] FactoryAdjustmentData {
            get { return _factory_adjustment_data; }
        }
        #endregion

        #region Constructors
        /// <summary>
        /// With an 8-byte serial number this consumes 8 + 12 + 2 + 1 + 1 + 8 + 274 = 306 bytes.
        /// </summary>
        internal _3DDParameters6x(BinaryReader binary_reader, ushort subID) {
            _subID = subID;
            _serial_number = new string(binary_reader.ReadChars(8));
            _range_unit = binary_reader.ReadSingle();
            _angle_unit = binary_reader.ReadSingle();
            _time_unit = binary_reader.ReadSingle();
            _lines_per_image = binary_reader.ReadUInt16();
            _polar_angle_id = binary_reader.ReadByte();
            _free_run = binary_reader.ReadByte();
            _beam_aperature = binary_reader.ReadUInt16();
            _beam_divergence = binary_reader.ReadUInt16();
            _beam_focus = binary_reader.ReadUInt16();
            _beam_separation_length = binary_reader.ReadUInt16();
            _factory_adjustment_data = binary_reader.ReadBytes(274);
            // The sub ID is checked only after all fields are read. An unsupported sub ID
            // therefore still moves the reader past the full block before throwing.
            switch (_subID) {
                case 0:
                    break;
                default:
                    throw new System.NotImplementedException("ParameterIDSub: " + _subID);
            }
            _string_flag = true;
        }
        #endregion

        #region ToString
        public override string ToString() {
            if (_string_flag is true) {
                string text = "";
                text += "Parameters\n";
                text += "SerialNumber\t" + this.SerialNumber.ToString() + "\n";
                text += "RangeUnit\t" + this.RangeUnit.ToString() + "\n";
                text += "AngleUnit\t" + this.AngleUnit.ToString() + "\n";
                text += "TimerUnit\t" + this.TimerUnit.ToString() + "\n";
                text += "LinePerImage\t" + this.LinePerImage.ToString() + "\n";
                text += "PolarAngleID\t" + this.PolarAngleID.ToString() + "\n";
                text += "FreeRun \t" + this.FreeRun.ToString() + "\n";
                text += "BeamAperture\t" + this.BeamAperture.ToString() + "\n";
                text += "BeamDivergence\t" + this.BeamDivergence.ToString() + "\n";
                text += "BeamFocus\t" + this.BeamFocus.ToString() + "\n";
                text += "BeanSeparationLength\t" + this.BeamSeparationLength.ToString() + "\n";
                text += "FactoryAdjustmentData\t" + this.FactoryAdjustmentData.ToString() + "\n";
                return text;
            }
            return base.ToString();
        }
        #endregion
    }

    /// <summary>
    /// Layout for main ID 7, which follows the 6x field sequence with 286 adjustment bytes. Sub ID
    /// 1 adds a 32-character epoch string, an 8-character source description and a sync flag byte.
    /// The getters for those three throw unless the sub ID is 1.
    /// </summary>
    internal class _3DDParameters7x : _3DDParameters {
        #region Fields
        private string _serial_number;
        private float _range_unit;
        private float _angle_unit;
        private float _time_unit;
        private ushort _lines_per_image;
        private byte _polar_angle_id;
        private byte _free_run;
        private ushort _beam_aperature;
        private ushort _beam_divergence;
        private ushort _beam_focus;
        private byte[] _factory_adjustment_data;
        private ushort _beam_separation_length;
        private string _time_sync_epoch;
        private string _time_sync_source;
        private byte _sync_flag;
        #endregion

        #region Properties
        internal override string SerialNumber {
            get { return _serial_number; }
        }

        internal override float RangeUnit {
            get { return _range_unit; }
        }

        internal override float AngleUnit {
            get { return _angle_unit; }
        }

        internal override float TimerUnit {
            get { return _time_unit; }
        }

        internal override ushort LinePerImage {
            get { return _lines_per_image; }
        }

        internal override byte PolarAngleID {
            get { return _polar_angle_id; }
        }

        internal override byte FreeRun {
            get { return _free_run; }
        }

        internal override ushort BeamAperture {
            get { return _beam_aperature; }
        }

        internal override ushort BeamDivergence {
            get { return _beam_divergence; }
        }

        internal override ushort BeamFocus {
            get { return _beam_focus; }
        }

        internal override ushort BeamSeparationLength {
            get { return _beam_separation_length; }
        }

        internal override byte[] FactoryAdjustmentData {
            get { return _factory_adjustment_data; }
        }

        internal override string TimeSyncEpochString {
            get {
                if (_subID is 1)
                    return _time_sync_epoch;
                else
                    throw new _3DDInvaildFormatException();
            }
        }

        internal override string TimeSyncSourceDesc {
            get {
                if (_subID is 1)
                    return _time_sync_source;
                else
                    throw new _3DDInvaildFormatException();
            }
        }

        internal override byte SyncFlags {
            get {
                if (_subID is 1)
                    return _sync_flag;
                else
                    throw new _3DDInvaildFormatException();
            }
        }
        #endregion

        #region Constructors
        /// <summary>
        /// With single-byte characters, sub ID 0 consumes 8 + 24 + 286 = 318 bytes. Sub ID 1 adds
        /// 32 + 8 + 1 = 41 more, for 359 in total.
        /// </summary>
        internal _3DDParameters7x(BinaryReader binary_reader, ushort subID) {
            _subID = subID;
            _serial_number = new string(binary_reader.ReadChars(8));
            _range_unit = binary_reader.ReadSingle();
            _angle_unit = binary_reader.ReadSingle();
            _time_unit = binary_reader.ReadSingle();
            _lines_per_image = binary_reader.ReadUInt16();
            _polar_angle_id = binary_reader.ReadByte();
            _free_run = binary_reader.ReadByte();
            _beam_aperature = binary_reader.ReadUInt16();
            _beam_divergence = binary_reader.ReadUInt16();
            _beam_focus = binary_reader.ReadUInt16();
            _beam_separation_length = binary_reader.ReadUInt16();
            // This reads 286 bytes where 6x reads 274, so a 7x block is 12 bytes longer even for
            // sub ID 0.
            _factory_adjustment_data = binary_reader.ReadBytes(286);
            switch (_subID) {
                case 0:
                    break;
                case 1:
                    // Both strings keep their full fixed width of 32 and 8 characters, including
                    // any padding, because nothing trims them.
                    _time_sync_epoch = new string(binary_reader.ReadChars(32));
                    _time_sync_source = new string(binary_reader.ReadChars(8));
                    _sync_flag = binary_reader.ReadByte();
                    break;
                default:
                    throw new System.NotImplementedException("ParameterIDSub: " + _subID);
            }
            _string_flag = true;
        }
        #endregion

        #region ToString
        public override string ToString() {
            if (_string_flag is true) {
                string text = "";
                text += "Parameters\n";
                text += "SerialNumber\t" + this.SerialNumber.ToString() + "\n";
                text += "RangeUnit\t" + this.RangeUnit.ToString() + "\n";
                text += "AngleUnit\t" + this.AngleUnit.ToString() + "\n";
                text += "TimerUnit\t" + this.TimerUnit.ToString() + "\n";
                text += "LinePerImage\t" + this.LinePerImage.ToString() + "\n";
                text += "PolarAngleID\t" + this.PolarAngleID.ToString() + "\n";
                text += "FreeRun \t" + this.FreeRun.ToString() + "\n";
                text += "BeamAperture\t" + this.BeamAperture.ToString() + "\n";
                text += "BeamDivergence\t" + this.BeamDivergence.ToString() + "\n";
                text += "BeamFocus\t" + this.BeamFocus.ToString() + "\n";
                text += "BeanSeparationLength\t" + this.BeamSeparationLength.ToString() + "\n";
                text += "FactoryAdjustmentData\t" + this.FactoryAdjustmentData.ToString() + "\n";
                // The time sync lines are gated on sub ID 1 so these calls never reach the getters
                // that throw for sub ID 0.
                if (this._subID is 1) {
                    text += "TimeSyncEpochString\t" + this.TimeSyncEpochString.ToString() + "\n";
                    text += "TimeSyncSourceDesc\t" + this.TimeSyncSourceDesc.ToString() + "\n";
                    // The byte is printed in base 2 without leading zeros, so a flag value of 5
                    // prints as 101 and 0 prints as 0.
                    text += "SyncFlags\t" + System.Convert.ToString(this.SyncFlags, 2) + "\n";
                }
                return text;
            }
            return base.ToString();
        }
        #endregion
    }
}
