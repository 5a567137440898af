/*
 * Gives 3DTC files a point-file interface by passing open, close, end-of-file and disposal calls
 * to a ThreeDTCLaserFile at the same path. The only working read is Read(int). It gathers every
 * group until the end of the file, thins the points by a skip factor, and turns each kept point
 * into a Cartesian coordinate. Every other read, the probe methods and WriteFile throw
 * NotImplementedException. OpenForReading must be called before Read.
 */
using PointsLib.FileTypes;
using System;
using System.Collections.Generic;
using System.Linq;
using UtilitiesLib.Extensions;

namespace PointsLib.FileTypes.ThreeDTC
{
    [PointFileTypeAttribute(extension:".3dtc")]
    public sealed class ThreeDTCPointFile 
        : PointFile
    {
        private ThreeDTCLaserFile _laser_file;

        public ThreeDTCPointFile(string path) : base(path)
        {
            _laser_file = new ThreeDTCLaserFile(path);
        }

        /// <summary>
        /// When the object is finalized it calls Dispose, so the wrapped laser file is disposed.
        /// </summary>
        ~ThreeDTCPointFile()
        {
            Dispose();
        }

        public override void Close()
        {
            _laser_file.Close();
        }

        protected override void Dispose(bool dispose_managed)
        {
            // Disposes the laser file whatever the value of dispose_managed.
            _laser_file.Dispose();
        }

        public override bool EOF()
        {
            return _laser_file.EOF();
        }

        public override void OpenForReading()
        {
            _laser_file.OpenForReading();
        }

        public override IReadOnlyList<I3DCoordinate> Read(int maxPointCount = 0)
        {
            IEnumerable<I3DCoordinate> points = Enumerable.Empty<I3DCoordinate>();
            while (!_laser_file.EOF())
            {
                // Union keeps only records that do not compare equal to ones already gathered.
                // Each group is still read from the file at this point, because ReadNextGroup
                // returns a list.
                points = points.Union(_laser_file.ReadNextGroup());
            }

            // This uses integer division. For example, 1000 points with maxPointCount 300 gives 3,
            // which keeps indices 0, 3, …, 999, so 334 points. When maxPointCount is larger than
            // the number of points the result is 0, and it is clamped to 1 below.
            var skipFactor = (maxPointCount == 0) ? 1 : (uint)points.Count() / (uint)maxPointCount;
            if (skipFactor < 1)
            {
                skipFactor = 1;
            }

            // Counting above runs through the union once, and this runs through it again. Only
            // positions that are a multiple of skipFactor are kept, and each is converted to a
            // Cartesian coordinate.
            return points.Where((x, i) => i % skipFactor == 0)
                        .Select(pt => CoordinateFactory.Create3DCartesian(pt.X, pt.Y, pt.Z))
                        .ToList();
        }

        public override bool CanReadFile()
        {
            throw new NotImplementedException();
        }

        public override I3DCoordinate ReadFirstPoint()
        {
            throw new NotImplementedException();
        }

        public override IReadOnlyList<I3DIntensityPoint> ReadWithIntensity(int maxPointCount = 0)
        {
            throw new NotImplementedException();
        }

        public override IReadOnlyList<I3DIntenseTaggedPoint> ReadIntenseTaggedPoints(int maxPointCount = 0)
        {
            throw new NotImplementedException();
        }

        public override IReadOnlyList<ISICKScannerPoint3D> ReadSickScannerPoints(int maxPointCount = 0)
        {
            throw new NotImplementedException();
        }

        public override IReadOnlyList<I3DCoordinate> Read(Action<double> progressCallback, int maxPointCount = 0)
        {
            throw new NotImplementedException();
        }

        public override IReadOnlyList<I3DIntensityPoint> ReadWithIntensity(Action<double> progressCallback, int maxPointCount = 0)
        {
            throw new NotImplementedException();
        }

        public override IReadOnlyList<I3D16BitIntensityPoint> ReadWithIntensity16(Action<double> progressCallback, int maxPointCount = 0)
        {
            throw new NotImplementedException("16 bit intensity reading not implemented for 3DTC files.");
        }

        public override IReadOnlyList<I3DIntenseTaggedPoint> ReadIntenseTaggedPoints(Action<double> progressCallback, int maxPointCount = 0)
        {
            throw new NotImplementedException();
        }

        public override IReadOnlyList<ISICKScannerPoint3D> ReadSickScannerPoints(Action<double> progressCallback, int maxPointCount = 0)
        {
            throw new NotImplementedException();
        }

        public override void WriteFile<T>(I3DPointSet<T> points, string filePath)
        {
            throw new NotImplementedException();
        }
    }
}
