/*
 * Presents RXP scans as a PointFile by wrapping an RXPLaserFile for the same path and forwarding
 * open, EOF and close to it. Read drains every group from the wrapped reader, then thins the
 * points to about maxPointCount plain coordinates by keeping every n-th one. OpenForReading must
 * come before Read so the wrapped buffers and handle exist. Close, Dispose and the finalizer all
 * reach the wrapped reader.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace PointsLib.FileTypes.RXP
{
    [PointFileType(".rxp")]
    public sealed class RXPPointFile : PointFile
    {
        /// <summary>
        /// The wrapped reader that owns the native handle and buffers.
        /// </summary>
        private RXPLaserFile _laser_file;

        public RXPPointFile(string path) :base(path)
        {
            _laser_file = new RXPLaserFile(path);
        }

        /// <summary>
        /// Disposes the wrapped reader, which releases its native handle.
        /// </summary>
        ~RXPPointFile()
        {
            _laser_file.Dispose();
        }

        public override void OpenForReading()
        {
            _laser_file.OpenForReading();
        }

        public override bool EOF()
        {
            return _laser_file.EOF();
        }

        public override void Close()
        {
            _laser_file.Close();
        }

        /// <summary>
        /// Holds every group in memory before thinning, so the whole scan is loaded regardless of
        /// maxPointCount.
        /// </summary>
        public override IReadOnlyList<I3DCoordinate> Read(int maxPointCount = 0)
        {
            IEnumerable<I3DCoordinate> points = Enumerable.Empty<I3DCoordinate>();

            while (!_laser_file.EOF())
            {
                // Union drops elements that the default equality comparer finds equal, so the
                // count depends on how PointCloudRecord defines equality.
                points = points.Union(_laser_file.ReadNextGroup());
            }

            // work out how many points to skip
            uint skipFactor = (maxPointCount <= 0) ? 1 : (uint)points.Count() / (uint)maxPointCount;

            // skipFactor is integer division. For example, 10,000 points with a maximum of 3,000
            // gives 3, which keeps indices 0, 3, 6 and so on, or 3,334 points. A maximum larger
            // than the count gives 0, which this clamps to 1.
            if (skipFactor < 1)
                skipFactor = 1;


            // Only X, Y and Z survive. Time, amplitude and the other record fields are dropped.
            return points.Where((x, i) => i % skipFactor == 0).Select(pt => CoordinateFactory.Create3DCartesian(pt.X, pt.Y, pt.Z)).ToList();
        }

        /// <summary>
        /// Closes the wrapped reader's handle and suppresses this object's finalizer.
        /// </summary>
        protected override void Dispose(bool dispose_managed)
        {
            Close();

            GC.SuppressFinalize(this);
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
            throw new NotImplementedException("16 bit intensity reading not implemented for RXP files.");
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
