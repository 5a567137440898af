/*
 * Extends the PointCloudData point store with per-point validity flags for Cartesian and spherical
 * coordinates, intensity, time and colour, and adds plain holders for spherical and row/column
 * bounds. Each flag array is optional. A null array means that attribute carries no flags, and the
 * resize, block copy and size hooks skip null arrays before delegating to the base. Cloud size
 * comes from the first non-null flag array in a fixed order, and falls back to the base only when
 * all are null.
 */
using GarviTor.Spatial;

namespace GarviTor.E57.CSWrapper
{
    /// <summary>
    /// Fixed range, elevation and azimuth limits, used by E57Scan.OverrideSphericalBounds. Values
    /// are stored as given, with no check that a minimum is below its maximum.
    /// </summary>
    public class SphericalBounds
    {
        public double RangeMinimum { get; private set; }

        public double RangeMaximum { get; private set; }

        public double ElevationMinimum { get; private set; }

        public double ElevationMaximum { get; private set; }

        public double AzimuthStart { get; private set; }

        public double AzimuthEnd { get; private set; }

        public SphericalBounds(double rangeMinimum, double rangeMaximum,
            double elevationMinimum, double elevationMaximum,
            double azimuthStart, double azimuthEnd)
        {
            RangeMinimum = rangeMinimum;
            RangeMaximum = rangeMaximum;
            ElevationMinimum = elevationMinimum;
            ElevationMaximum = elevationMaximum;
            AzimuthStart = azimuthStart;
            AzimuthEnd = azimuthEnd;
        }
    }

    /// <summary>
    /// Fixed row and column index limits, stored as given, used by
    /// E57Scan.OverrideStructuredRowColumnIndexBounds.
    /// </summary>
    public class StructuredIndexBounds
    {
        public int RowMinimum { get; private set; }

        public int RowMaximum { get; private set; }

        public int ColumnMinimum { get; private set; }

        public int ColumnMaximum { get; private set; }

        public StructuredIndexBounds(int rowMinimum, int rowMaximum, int columnMinimum, int columnMaximum)
        {
            RowMinimum = rowMinimum;
            RowMaximum = rowMaximum;
            ColumnMinimum = columnMinimum;
            ColumnMaximum = columnMaximum;
        }
    }

    /// <summary>
    /// Backed by byte, with implicit values Valid = 0, InvalidMagnitude = 1 and Invalid = 2, so
    /// reordering the members changes the stored codes.
    /// </summary>
    public enum E57CoordinateInvalidState : byte
    {
        Valid,
        InvalidMagnitude,
        Invalid
    }

    /// <summary>
    /// Valid is 0, so a newly allocated or padded array of these reads as all valid.
    /// </summary>
    public enum E57DataInvalidState
        : byte
    {
        Valid,
        Invalid
    }
    
    /// <summary>
    /// Flag arrays are kept in step with the base point arrays by index: resizing and block copying
    /// apply the same sizes and offsets to both, so entry i of a flag array describes point i.
    /// </summary>
    public class E57PointCloudData : PointCloudData
    {
        /// <summary>
        /// Fields are used directly rather than only through properties because Array.Resize and
        /// Append need them by ref.
        /// </summary>
        private E57CoordinateInvalidState[] m_CartesianInvalidStates;

        private E57CoordinateInvalidState[] m_SphericalInvalidStates;

        private E57DataInvalidState[] m_IntensityInvalidStates;

        private E57DataInvalidState[] m_TimeInvalidStates;

        private E57DataInvalidState[] m_ColourInvalidStates;

        /// <summary>
        /// The setter stores the caller's array itself, with no length check against the cloud
        /// size.
        /// </summary>
        public E57CoordinateInvalidState[] CartesianInvalidStates
        {
            get => m_CartesianInvalidStates;
            set => m_CartesianInvalidStates = value;
        }

        public E57CoordinateInvalidState[] SphericalInvalidStates
        {
            get => m_SphericalInvalidStates;
            set => m_SphericalInvalidStates = value;
        }

        public E57DataInvalidState[] IntensityInvalidStates
        {
            get => m_IntensityInvalidStates;
            set => m_IntensityInvalidStates = value;
        }

        public E57DataInvalidState[] TimeInvalidStates
        {
            get => m_TimeInvalidStates;
            set => m_TimeInvalidStates = value;
        }

        public E57DataInvalidState[] ColourInvalidStates
        {
            get => m_ColourInvalidStates;
            set => m_ColourInvalidStates = value;
        }

        public E57PointCloudData() { }

        /// <summary>
        /// Wraps a plain cloud; every flag array stays null, so the overrides below only pass
        /// through to the base.
        /// </summary>
        public E57PointCloudData(PointCloudData pointCloudData) : base(pointCloudData)
        { }

        /// <summary>
        /// Shares the source's flag arrays rather than copying them, so flag writes through either
        /// object are seen by both until a resize to a new length gives this object its own array.
        /// </summary>
        public E57PointCloudData(E57PointCloudData pointCloudData) : base(pointCloudData)
        {
            m_CartesianInvalidStates = pointCloudData.CartesianInvalidStates;
            m_SphericalInvalidStates = pointCloudData.SphericalInvalidStates;
            m_IntensityInvalidStates = pointCloudData.IntensityInvalidStates;
            m_TimeInvalidStates = pointCloudData.TimeInvalidStates;
            m_ColourInvalidStates = pointCloudData.ColourInvalidStates;
        }

        /// <summary>
        /// Array.Resize truncates or pads with Valid (zero) entries; e.g. growing a 3-entry array
        /// to 5 adds two Valid flags. Null arrays stay null, and the base resizes its own arrays
        /// last.
        /// </summary>
        protected override void ResizeAllArrays(int newCloudSize)
        {
            if (m_CartesianInvalidStates != null)
            {
                System.Array.Resize(ref m_CartesianInvalidStates,
                    newCloudSize);
            }

            if (m_SphericalInvalidStates != null)
            {
                System.Array.Resize(ref m_SphericalInvalidStates,
                    newCloudSize);
            }

            if (m_IntensityInvalidStates != null)
            {
                System.Array.Resize(ref m_IntensityInvalidStates,
                    newCloudSize);
            }

            if (m_TimeInvalidStates != null)
            {
                System.Array.Resize(ref m_TimeInvalidStates,
                    newCloudSize);
            }

            if (m_ColourInvalidStates != null)
            {
                System.Array.Resize(ref m_ColourInvalidStates,
                    newCloudSize);
            }

            base.ResizeAllArrays(newCloudSize);
        }

        /// <summary>
        /// Flags are appended only when the input's runtime type is exactly E57PointCloudData; a
        /// subclass or plain PointCloudData input skips this block, and only the base data is
        /// appended.
        /// </summary>
        protected override void BlockAppend<T>(int originalCloudSize, T inputData, int inputDataSize)
        {
            if (inputData.GetType() == typeof(E57PointCloudData))
            {
                var inputPointCloudData = inputData as E57PointCloudData;

                // The field is passed by ref so the helper can replace the array;
                // originalCloudSize and inputDataSize are handed on unchanged for every flag
                // array.
                Append(ref m_CartesianInvalidStates, originalCloudSize,
                    inputPointCloudData.m_CartesianInvalidStates, inputDataSize);

                Append(ref m_SphericalInvalidStates, originalCloudSize,
                    inputPointCloudData.SphericalInvalidStates, inputDataSize);

                Append(ref m_IntensityInvalidStates, originalCloudSize,
                    inputPointCloudData.IntensityInvalidStates, inputDataSize);

                Append(ref m_TimeInvalidStates, originalCloudSize,
                    inputPointCloudData.TimeInvalidStates, inputDataSize);

                Append(ref m_ColourInvalidStates, originalCloudSize,
                    inputPointCloudData.ColourInvalidStates, inputDataSize);
            }

            base.BlockAppend(originalCloudSize, inputData, inputDataSize);
        }

        /// <summary>
        /// Moves length entries within each present flag array, the same move the base then applies
        /// to its arrays, so flags stay with their points. Array.Copy handles overlapping ranges,
        /// e.g. shifting entries 5..9 down to 0..4 within one array.
        /// </summary>
        protected override void BlockCopy(int sourceIndex, int destinationIndex, int length)
        {
            if (m_CartesianInvalidStates != null)
            {
                System.Array.Copy(m_CartesianInvalidStates, sourceIndex,
                    m_CartesianInvalidStates, destinationIndex, length);
            }

            if (m_SphericalInvalidStates != null)
            {
                System.Array.Copy(m_SphericalInvalidStates, sourceIndex,
                    m_SphericalInvalidStates, destinationIndex, length);
            }

            if (m_IntensityInvalidStates != null)
            {
                System.Array.Copy(m_IntensityInvalidStates, sourceIndex,
                    m_IntensityInvalidStates, destinationIndex, length);
            }

            if (m_TimeInvalidStates != null)
            {
                System.Array.Copy(m_TimeInvalidStates, sourceIndex,
                    m_TimeInvalidStates, destinationIndex, length);
            }

            if (m_ColourInvalidStates != null)
            {
                System.Array.Copy(m_ColourInvalidStates, sourceIndex,
                    m_ColourInvalidStates, destinationIndex, length);
            }

            base.BlockCopy(sourceIndex, destinationIndex, length);
        }

        /// <summary>
        /// Checks Cartesian, spherical, intensity, time and colour flags in that order; e.g. with
        /// only TimeInvalidStates set to 100 entries the size is 100, even if the base arrays
        /// differ.
        /// </summary>
        protected override int GetCloudSize()
        {
            if (m_CartesianInvalidStates != null)
            {
                return m_CartesianInvalidStates.Length;
            }

            if (m_SphericalInvalidStates != null)
            {
                return m_SphericalInvalidStates.Length;
            }

            if (m_IntensityInvalidStates != null)
            {
                return m_IntensityInvalidStates.Length;
            }

            if (m_TimeInvalidStates != null)
            {
                return m_TimeInvalidStates.Length;
            }

            if (m_ColourInvalidStates != null)
            {
                return m_ColourInvalidStates.Length;
            }

            return base.GetCloudSize();
        }
    }
}
