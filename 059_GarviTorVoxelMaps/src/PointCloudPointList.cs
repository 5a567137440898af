using System.Collections.Generic;
using System.Linq;
using GarviTor.Spatial;

namespace GarviTor.VoxelMaps
{
    /// <summary>
    /// Class wrapping a list of PointCloudPoint objects that can be voxelised.
    /// </summary>
    public class PointCloudPointList : IXYZToBeVoxelised, IGpsToBeVoxelised
    {
        // List of cloud data points.
        private List<PointCloudPoint> m_CloudDataPoints;

        /// <summary>
        /// Count of points in the list.
        /// </summary>
        public int Count
        {
            // A cleared list reports zero points instead of throwing.
            get { return m_CloudDataPoints == null ? 0 : m_CloudDataPoints.Count(); }
        }

        /// <summary>
        /// Is the object empty.
        /// </summary>
        public bool IsEmpty
        {
            get { return Count == 0; }
        }

        /// <summary>
        /// Get the extents of the point cloud.
        /// </summary>
        public ThreeDRange Extents
        {
            get
            {
                if (Count == 0)
                    return null;
                // Extents start from the first point and then grow, so a single point gives a
                // zero-size range.
                var extents = new ThreeDRange(m_CloudDataPoints[0].X, m_CloudDataPoints[0].X, m_CloudDataPoints[0].Y,
                    m_CloudDataPoints[0].Y, m_CloudDataPoints[0].Z, m_CloudDataPoints[0].Z);
                for (int i = 1; i < Count; i++)
                {
                    var p = m_CloudDataPoints[i];
                    extents.UpdateExtents(p.X, p.Y, p.Z);
                }
                return extents;
            }
        }

        /// <summary>
        /// Constructor taking a list of PointCloudPoint
        /// </summary>
        /// <param name="cloudDataPoints">List of data points</param>
        /// <remarks>Keeps a reference to the input list.</remarks>
        public PointCloudPointList(List<PointCloudPoint> cloudDataPoints)
        {
            // The list is not copied; later changes by the caller show through here.
            m_CloudDataPoints = cloudDataPoints;
        }

        /// <summary>
        /// After this Count is 0 but the XYZ accessors throw.
        /// </summary>
        public void ClearPoints() => m_CloudDataPoints = null;

        /// <summary>
        /// Get the X value from the ith position in the point cloud.
        /// </summary>
        /// <param name="i">Index to retrieve.</param>
        /// <returns>X value at ith position.</returns>
        public double XAtIndex(int i) => m_CloudDataPoints[i].X;

        /// <summary>
        /// Get the Y value from the ith position in the point cloud.
        /// </summary>
        /// <param name="i">Index to retrieve.</param>
        /// <returns>Y value at ith position.</returns>
        public double YAtIndex(int i) => m_CloudDataPoints[i].Y;

        /// <summary>
        /// Get the Z value from the ith position in the point cloud.
        /// </summary>
        /// <param name="i">Index to retrieve.</param>
        /// <returns>Z value at ith position.</returns>
        public double ZAtIndex(int i) => m_CloudDataPoints[i].Z;

        /// <summary>
        /// Get the DataValue (e.g. GPS time) from the ith position in the point cloud.
        /// </summary>
        /// <param name="i">Index to retrieve.</param>
        /// <returns>DataValue value at ith position.</returns>
        public double GpsAtIndex(int i) => m_CloudDataPoints[i].GpsTime;
    }

    /// <summary>
    /// Class wrapping arrays for X, Y and Z components of points with an extra array for a second
    /// parameter such as Gps time.
    /// </summary>
    public class PointCloudPointArrayAndGPS : PointCloudPointArray, IGpsToBeVoxelised
    {
        // Array of gps times they were collected.
        private double[] m_GpsTimes;

        /// <summary>
        /// Factory creation method taking arrays of X, Y, Z and GPSTime values.
        /// </summary>
        /// <param name="xValues">Array of X values</param>
        /// <param name="yValues">Array of Y values</param>
        /// <param name="zValues">Array of Z values</param>
        /// <param name="gpsTimes">Array of GPS time values</param>
        /// <returns>PointCloudPointArrayAndGPS or null on error</returns>
        /// <remarks>Keeps references to input arrays.</remarks>
        public static PointCloudPointArrayAndGPS CreatePointCloudPointArray(double[] xValues, double[] yValues,
            double[] zValues, double[] gpsTimes)
        {
            // Arrays must be non-null and equal in length, otherwise null is returned instead of
            // an exception.
            if (xValues == null || yValues == null || zValues == null || gpsTimes == null ||
                xValues.Length != yValues.Length ||
                xValues.Length != zValues.Length || xValues.Length != gpsTimes.Length)
                return null;
            return new PointCloudPointArrayAndGPS(xValues, yValues, zValues, gpsTimes);
        }

        // Private constructor - create objects with factory method.
        private PointCloudPointArrayAndGPS(double[] xValues, double[] yValues, double[] zValues, double[] gpsTimes) :
            base(xValues, yValues, zValues)
        {
            m_GpsTimes = gpsTimes;
        }

        /// <summary>
        /// This hides ClearPoints instead of overriding it, so a call through a
        /// PointCloudPointArray reference leaves the GPS array set.
        /// </summary>
        public new void ClearPoints()
        {
            base.ClearPoints();
            m_GpsTimes = null;
        }

        /// <summary>
        /// Get the DataValue (e.g. GPS time) from the ith position.
        /// </summary>
        /// <param name="i">Index to retrieve.</param>
        /// <returns>DataValue value at ith position.</returns>
        public double GpsAtIndex(int i) => m_GpsTimes[i];
    }

    /// <summary>
    /// Class wrapping arrays for X, Y and Z components of points.
    /// </summary>
    public class PointCloudPointArray : IXYZToBeVoxelised
    {
        // Arrays storing X, Y and Z values.
        private double[] m_XValues;
        private double[] m_YValues;
        private double[] m_ZValues;

        /// <summary>
        /// Count of points (dependent on X array length; no check that they agree).
        /// </summary>
        public int Count
        {
            // Only the X array is measured; Y and Z are trusted to match because the factory
            // checks lengths.
            get { return m_XValues == null ? 0 : m_XValues.Length; }
        }

        /// <summary>
        /// Is the object empty.
        /// </summary>
        public bool IsEmpty
        {
            get { return Count == 0; }
        }

        /// <summary>
        /// Get the extents of the point cloud.
        /// </summary>
        public ThreeDRange Extents
        {
            get
            {
                if (Count == 0) return null;
                var extents = new ThreeDRange(m_XValues[0], m_XValues[0], m_YValues[0], m_YValues[0], m_ZValues[0], m_ZValues[0]);
                for (int i = 1; i < Count; i++)
                    extents.UpdateExtents(m_XValues[i], m_YValues[i], m_ZValues[i]);
                return extents;
            }
        }

        /// <summary>
        /// Factory creation method taking arrays of X, Y and Z values.
        /// </summary>
        /// <param name="xValues">Array of X values</param>
        /// <param name="yValues">Array of Y values</param>
        /// <param name="zValues">Array of Z values</param>
        /// <returns>PointCloudPointArray or null on error</returns>
        /// <remarks>Keeps references to input arrays.</remarks>
        public static PointCloudPointArray CreatePointCloudPointArray(double[] xValues, double[] yValues, double[] zValues)
        {
            // Null is returned, not thrown, for missing arrays or mismatched lengths.
            if (xValues == null || yValues == null || zValues == null || xValues.Length != yValues.Length ||
                xValues.Length != zValues.Length)
                return null;
            return new PointCloudPointArray(xValues, yValues, zValues);
        }

        // Protected constructor - create objects with factory method.
        protected PointCloudPointArray(double[] xValues, double[] yValues, double[] zValues)
        {
            m_XValues = xValues;
            m_YValues = yValues;
            m_ZValues = zValues;
        }

        public virtual void ClearPoints()
        {
            m_XValues = null;
            m_YValues = null;
            m_ZValues = null;
        }

        /// <summary>
        /// Get the X value from the ith position.
        /// </summary>
        /// <param name="i">Index to retrieve.</param>
        /// <returns>X value at ith position.</returns>
        public double XAtIndex(int i) => m_XValues[i];

        /// <summary>
        /// Get the Y value from the ith position.
        /// </summary>
        /// <param name="i">Index to retrieve.</param>
        /// <returns>Y value at ith position.</returns>
        public double YAtIndex(int i) => m_YValues[i];

        /// <summary>
        /// Get the Z value from the ith position.
        /// </summary>
        /// <param name="i">Index to retrieve.</param>
        /// <returns>Z value at ith position.</returns>
        public double ZAtIndex(int i) => m_ZValues[i];
    }

    /// <summary>
    /// Class wrapping arrays for X, Y and Z components of points and allows access to a chosen
    /// subset of the arrays set with an index array.
    /// </summary>
    public class PointCloudPointArrayWithIndices : IXYZToBeVoxelised
    {
        // Set of cloud data point arrays.
        private double[] m_XValues;
        private double[] m_YValues;
        private double[] m_ZValues;
        /// <summary>
        /// Calculated once on first read and cached; changes to the shared arrays afterwards are
        /// not reflected.
        /// </summary>
        private ThreeDRange m_Extents;

        // Index array.
        protected int[] m_IndicesToUse;
        /// <summary>
        /// Only the first m_NumberOfIndicesToUse entries of m_IndicesToUse are used; i in the
        /// accessors is a position in that list.
        /// </summary>
        protected int m_NumberOfIndicesToUse;

        /// <summary>
        /// Count of points.
        /// </summary>
        public int Count => m_NumberOfIndicesToUse;

        /// <summary>
        /// Is the object empty.
        /// </summary>
        public bool IsEmpty
        {
            get { return Count == 0; }
        }

        /// <summary>
        /// Get the extents of the point cloud.
        /// </summary>
        public ThreeDRange Extents
        {
            get
            {
                if (Count == 0) return null;
                if (m_Extents == null)
                {
                    // Starts from an empty range, unlike the other wrappers, so the result depends
                    // on how ThreeDRange updates from empty.
                    m_Extents = new ThreeDRange();
                    for (int i = 0; i < Count; i++)
                        m_Extents.UpdateExtents(m_XValues[m_IndicesToUse[i]], m_YValues[m_IndicesToUse[i]], 
                            m_ZValues[m_IndicesToUse[i]]);
                }
                return m_Extents;
            }
        }

        /// <summary>
        /// Factory creation method taking arrays of X, Y and Z values and an array of indices.
        /// </summary>
        /// <param name="xValues">Array of X values</param>
        /// <param name="yValues">Array of Y values</param>
        /// <param name="zValues">Array of Z values</param>
        /// <param name="indicesToUse">Array of indices to access</param>
        /// <returns>PointCloudPointArrayWithIndices or null on error</returns>
        /// <remarks>Keeps references to input arrays. Assumes all values in indicesToUse point to
        /// valid entries in other arrays and indicesToUse.length <= xValues.Length </remarks>
        public static PointCloudPointArrayWithIndices CreatePointCloudPointArray(double[] xValues, double[] yValues,
            double[] zValues, int[] indicesToUse)
        {
            // Throws on a null indicesToUse before the null check in the overload is reached.
            return CreatePointCloudPointArray(xValues, yValues, zValues, indicesToUse, indicesToUse.Length);
        }

        /// <summary>
        /// Factory creation method taking arrays of X, Y and Z values and an array of indices.
        /// </summary>
        /// <param name="xValues">Array of X values</param>
        /// <param name="yValues">Array of Y values</param>
        /// <param name="zValues">Array of Z values</param>
        /// <param name="indicesToUse">Array of indices to access</param>
        /// <param name="numberOfIndicesToUse">Number of indices from array to use</param>
        /// <returns>PointCloudPointArrayWithIndices or null on error</returns>
        /// <remarks>Keeps references to input arrays. Assumes all values in indicesToUse point to
        /// valid entries in other arrays.
        /// numberOfIndicesToUse <= indicesToUse.length <= xValues.Length</remarks>
        public static PointCloudPointArrayWithIndices CreatePointCloudPointArray(double[] xValues, double[] yValues,
            double[] zValues, int[] indicesToUse, int numberOfIndicesToUse)
        {
            if (xValues == null || yValues == null || zValues == null || xValues.Length != yValues.Length ||
                xValues.Length != zValues.Length || indicesToUse == null || 
                indicesToUse.Length < numberOfIndicesToUse || xValues.Length < numberOfIndicesToUse)
                return null;
            return new PointCloudPointArrayWithIndices(xValues, yValues, zValues, indicesToUse, numberOfIndicesToUse);
        }

        // Protected constructor - create objects with factory method.
        protected PointCloudPointArrayWithIndices(double[] xValues, double[] yValues, double[] zValues,
            int[] indicesToUse, int numberOfIndicesToUse)
        {
            m_XValues = xValues;
            m_YValues = yValues;
            m_ZValues = zValues;
            m_IndicesToUse = indicesToUse;
            m_NumberOfIndicesToUse = numberOfIndicesToUse;
        }

        public virtual void ClearPoints()
        {
            m_XValues = null;
            m_YValues = null;
            m_ZValues = null;
            // Clears the cached extents as well so a later read cannot return stale bounds.
            m_IndicesToUse = null;
            m_NumberOfIndicesToUse = 0;
            m_Extents = null;
        }

        /// <summary>
        /// Get the X value from the ith position.
        /// </summary>
        /// <param name="i">Index to retrieve.</param>
        /// <returns>X value at ith position.</returns>
        public double XAtIndex(int i) => m_XValues[m_IndicesToUse[i]];

        /// <summary>
        /// Get the Y value from the ith position.
        /// </summary>
        /// <param name="i">Index to retrieve.</param>
        /// <returns>Y value at ith position.</returns>
        public double YAtIndex(int i) => m_YValues[m_IndicesToUse[i]];

        /// <summary>
        /// Get the Z value from the ith position.
        /// </summary>
        /// <param name="i">Index to retrieve.</param>
        /// <returns>Z value at ith position.</returns>
        public double ZAtIndex(int i) => m_ZValues[m_IndicesToUse[i]];
    }

    /// <summary>
    /// Class wrapping arrays for X, Y and Z + GPS time components of points and allows access to a chosen
    /// subset of the arrays set with an index array.
    /// </summary>
    public class PointCloudPointArrayAndGPSWithIndices : PointCloudPointArrayWithIndices, IGpsToBeVoxelised
    {
        // Array of gps times they were collected.
        private double[] m_GpsTimes;

        /// <summary>
        /// Factory creation method taking arrays of X, Y and Z values and an array of indices.
        /// </summary>
        /// <param name="xValues">Array of X values</param>
        /// <param name="yValues">Array of Y values</param>
        /// <param name="zValues">Array of Z values</param>
        /// <param name="gpsTimes">Array of GPS time values</param>
        /// <param name="indicesToUse">Array of indices to access</param>
        /// <returns>PointCloudPointArrayAndGPSWithIndices or null on error</returns>
        /// <remarks>Keeps references to input arrays. Assumes all values in indicesToUse point to
        /// valid entries in other arrays and indicesToUse.length <= xValues.Length </remarks>
        public static PointCloudPointArrayAndGPSWithIndices CreatePointCloudPointArray(double[] xValues, double[] yValues,
            double[] zValues, double[] gpsTimes, int[] indicesToUse)
        {
            // A null indicesToUse throws here instead of returning null.
            return CreatePointCloudPointArray(xValues, yValues, zValues, gpsTimes, indicesToUse, indicesToUse.Length);
        }

        /// <summary>
        /// Factory creation method taking arrays of X, Y, Z and GPSTime values and an array of indices.
        /// </summary>
        /// <param name="xValues">Array of X values</param>
        /// <param name="yValues">Array of Y values</param>
        /// <param name="zValues">Array of Z values</param>
        /// <param name="gpsTimes">Array of GPS time values</param>
        /// <param name="indicesToUse">Array of indices to access</param>
        /// <param name="numberOfIndicesToUse">Number of indices from array to use</param>
        /// <returns>PointCloudPointArrayAndGPSWithIndices or null on error</returns>
        /// <remarks>Keeps references to input arrays. Assumes all values in indicesToUse point to
        /// valid entries in other arrays. 
        /// numberOfIndicesToUse <= indicesToUse.length <= xValues.Length</remarks>
        public static PointCloudPointArrayAndGPSWithIndices CreatePointCloudPointArray(double[] xValues, double[] yValues,
            double[] zValues, double[] gpsTimes, int[] indicesToUse, int numberOfIndicesToUse)
        {
            if (xValues == null || yValues == null || zValues == null || gpsTimes == null || xValues.Length != yValues.Length ||
                xValues.Length != zValues.Length || xValues.Length != gpsTimes.Length || indicesToUse == null || 
                indicesToUse.Length < numberOfIndicesToUse || xValues.Length < numberOfIndicesToUse)
                return null;
            return new PointCloudPointArrayAndGPSWithIndices(xValues, yValues, zValues, gpsTimes, indicesToUse, numberOfIndicesToUse);
        }

        // Private constructor - create objects with factory method.
        private PointCloudPointArrayAndGPSWithIndices(double[] xValues, double[] yValues, double[] zValues,
            double[] gpsTimes, int[] indicesToUse, int numberOfIndicesToUse) : 
            base(xValues, yValues, zValues, indicesToUse, numberOfIndicesToUse)
        {
            m_GpsTimes = gpsTimes;
        }

        /// <summary>
        /// This hides the base method, so a call through a base reference leaves GPS times in
        /// place.
        /// </summary>
        public new void ClearPoints()
        {
            base.ClearPoints();
            m_GpsTimes = null;
        }

        /// <summary>
        /// Get the GPSTime value from the ith position.
        /// </summary>
        /// <param name="i">Index to retrieve.</param>
        /// <returns>GPSTime at ith position.</returns>
        public double GpsAtIndex(int i) => m_GpsTimes[m_IndicesToUse[i]];
    }
}
