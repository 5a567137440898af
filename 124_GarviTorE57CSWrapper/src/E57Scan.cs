/*
 * Describes one scan to write to an E57 file. It holds the point cloud, either a point count or a
 * list of indices to write, per-attribute write switches, intensity and colour limits, a scale
 * value and optional overridden bounds. The core constructor turns each write switch on when the
 * matching cloud array is present, and callers can switch attributes off afterwards.
 */
using GarviTor.Spatial;
using GarviTor.Spatial.DataStructures;

namespace GarviTor.E57.CSWrapper
{
    public class E57Scan
    {
        /// <summary>
        /// Until SetIntensityBounds or SetColourBounds is called, intensity spans 0..65535 and
        /// colour 0..255, since both minima default to zero.
        /// </summary>
        public ushort MaximumIntensity { get; private set; } = 65535;

        public ushort MaximumColour { get; private set; } = 255;

        public double ScalarValue { get; set; } = 0.0001;

        public E57PointCloudData PointCloudData { get; private set; }

        public int PointCount { get; private set; }
        
        /// <summary>
        /// Null unless an index array was given.
        /// </summary>
        public int[] PointIndicesToWrite { get; private set; }

        public SphericalBounds OverriddenSphericalBounds { get; private set; }

        public StructuredIndexBounds OverriddenStructuredRowColumnIndexBounds { get; private set; }

        public ushort MinimumIntensity { get; private set; }

        public ushort MinimumColour { get; private set; }

        public bool WriteCartesianPoints { get; set; }

        public bool WriteSphericalPoints { get; set; }

        public bool WriteIntensity { get; set; }

        public bool WriteStructuredIndices { get; set; }

        public bool WriteNormals { get; set; }

        public bool WriteRGB { get; set; }

        public bool WriteGPSTime { get; set; }

        public string ScanName { get; set; }

        public PoseData Pose { get; set; }

        public bool IncludeInvalidTimeStampsInBounds { get; set; }

        /// <summary>
        /// indicesToWrite must not be null, because its Length is read to set PointCount.
        /// </summary>
        public E57Scan(E57PointCloudData pointCloudData, int[] indicesToWrite)
            : this(pointCloudData, indicesToWrite, indicesToWrite.Length)
        { }

        /// <summary>
        /// Points to write assumes that the point cloud input is the FULL forced ordered point cloud. The indices then
        /// relate directly to the spherical coordinates and structured indices.
        /// </summary>
        public E57Scan(E57PointCloudData pointCloudData, int[] indicesToWrite, int indiceCount)
            : this(pointCloudData, indiceCount)
        {
            // PointCount comes from indiceCount, not from the array length, so the two can differ.
            PointIndicesToWrite = indicesToWrite;
        }

        /// <summary>
        /// PointCount is the X array length, so XValues must be set for this overload even though
        /// the core constructor accepts a null XValues.
        /// </summary>
        public E57Scan(E57PointCloudData pointCloudData)
            : this(pointCloudData, pointCloudData.XValues.Length)
        { }

        /// <summary>
        /// Switches are only ever set to true here, so each stays false when its array is null;
        /// structured indices need both RowIndices and ColumnIndices.
        /// </summary>
        public E57Scan(E57PointCloudData pointCloudData, int pointCount)
        {
            PointCloudData = pointCloudData;

            PointCount = pointCount;

            if (pointCloudData.XValues != null)
            {
                WriteCartesianPoints = true;
            }

            if (pointCloudData.SphericalRange != null)
            {
                WriteSphericalPoints = true;
            }

            if (pointCloudData.Intensity != null)
            {
                WriteIntensity = true;
            }

            if (pointCloudData.RowIndices != null && pointCloudData.ColumnIndices != null)
            {
                WriteStructuredIndices = true;
            }

            if (pointCloudData.NormalX != null)
            {
                WriteNormals = true;
            }

            if(pointCloudData.RGB != null)
            {
                WriteRGB = true;
            }
            if (pointCloudData.GpsTime != null)
            {
                WriteGPSTime = true;
            }
        }

        /// <summary>
        /// Stores the values as given, with no check that the minimum is at most the maximum.
        /// </summary>
        public void SetIntensityBounds(ushort minimum, ushort maximum)
        {
            MaximumIntensity = maximum;

            MinimumIntensity = minimum;
        }

        public void SetColourBounds(ushort minimum, ushort maximum)
        {
            MaximumColour = maximum;

            MinimumColour = minimum;
        }

        /// <summary>
        /// This is not thread safe.
        /// </summary>
        public void OverrideSphericalBounds(double rangeMinimum, double rangeMaximum,
            double elevationMinimum, double elevationMaximum,
            double azimuthStart, double azimuthEnd)
        {
            // Replaces any earlier override; the property stays null until this is first called.
            OverriddenSphericalBounds = new SphericalBounds(rangeMinimum, rangeMaximum,
                elevationMinimum, elevationMaximum, azimuthStart, azimuthEnd);
        }

        /// <summary>
        /// This is not thread safe
        /// </summary>
        public void OverrideStructuredRowColumnIndexBounds(int rowMinimum, int rowMaximum, int columnMinimum,
            int columnMaximum)
        {
            // Replaces any earlier override; the property stays null until this is first called.
            OverriddenStructuredRowColumnIndexBounds =
                new StructuredIndexBounds(rowMinimum, rowMaximum, columnMinimum, columnMaximum);
        }
    }
}
