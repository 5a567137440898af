/*
 * A 3D point that carries a 16-bit intensity, an 8-bit intensity and red, green, blue and alpha
 * bytes, readable through public properties and through the point interfaces it implements
 * explicitly. Both views read and write the same backing fields, so a value set through either one
 * is seen by the other. DeepClone and DeepCloneAt build a new point and copy every channel field
 * across, either at this point's own vector or at a given coordinate.
 */
using System;
using MathsLib;
using PointsLib.Monitoring;
using PointsLib.Rendering;

namespace PointsLib.Monitoring
{
    [Serializable()]
    public partial class MonitoringPoint3D : Point3D, IMonitorable
    {
        /// <summary>
        /// Position handed to the constructor when cloning, so a clone is built from this vector.
        /// </summary>
        internal Vector3d vector;
        /// <summary>
        /// Kept apart from IntensityValue; nothing here derives one intensity from the other, so
        /// each must be set on its own.
        /// </summary>
        internal UInt16 SixteenBitIntensity;
        internal byte IntensityValue;
        internal byte RedValue;
        internal byte GreenValue;
        internal byte BlueValue;
        internal byte AlphaValue;

        public UInt16 Intensity16 { get => SixteenBitIntensity; set => SixteenBitIntensity = value; }

        public byte Intensity { get => IntensityValue; set => IntensityValue = value; }

        public byte Red { get => RedValue; set => RedValue = value; }
        public byte Green { get => GreenValue; set => GreenValue = value; }
        public byte Blue { get => BlueValue; set => BlueValue = value; }

        public byte Alpha { get => AlphaValue; set => AlphaValue = value; }

        public MonitoringPoint3D DeepClone()
        {
            var newP = new MonitoringPoint3D(vector);
            // Copies every channel field; a channel added to this class must also be copied here
            // and in DeepCloneAt.
            newP.SixteenBitIntensity = SixteenBitIntensity; newP.IntensityValue = IntensityValue; newP.RedValue = RedValue; newP.GreenValue = GreenValue; newP.BlueValue = BlueValue; newP.AlphaValue = AlphaValue;
            return newP;
        }

        public MonitoringPoint3D DeepCloneAt(I3DCoordinate coord)
        {
            // Only the position is taken from coord; all intensity and colour values come from
            // this point.
            var newP = new MonitoringPoint3D(coord.AsVector3d());
            newP.SixteenBitIntensity = SixteenBitIntensity; newP.IntensityValue = IntensityValue; newP.RedValue = RedValue; newP.GreenValue = GreenValue; newP.BlueValue = BlueValue; newP.AlphaValue = AlphaValue;
            return newP;
        }

        #region interfacemethods
        /// <summary>
        /// Read-only through this interface, though the public Intensity property above can be set.
        /// </summary>
        byte I3DIntensityPoint.Intensity => IntensityValue;

        UInt16 I3D16BitIntensityPoint.Intensity16 => SixteenBitIntensity;

        byte IColourable3DPoint.Red { get => RedValue; set => RedValue = value; }
        byte IColourable3DPoint.Green { get => GreenValue; set => GreenValue = value; }
        byte IColourable3DPoint.Blue { get => BlueValue; set => BlueValue = value; }
        byte IColourable3DPoint.Alpha { get => AlphaValue; set => AlphaValue = value; }
        IMonitorable IDeepCloneable<IMonitorable>.DeepClone() => this.DeepClone();

        IMonitorable IDeepCloneable3DCoordinate<IMonitorable>.DeepCloneAt(I3DCoordinate coord) => this.DeepCloneAt(coord);
        #endregion interfacemethods
    }
}
