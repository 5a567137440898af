/*
 * Provides two static factories. PointSetFactory wraps in-memory records in PointSet3D or
 * IndexedPointSet3D, and PointsFromFileFactory reads a laser scan file into a point set. The file
 * argument is checked in order: null, then extension, then existence, so a missing file with the
 * wrong extension reports the format error.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

using PointsLib.Rendering;

using UtilitiesLib;

namespace PointsLib
{
    public static class PointSetFactory
    {
        public static I3DPointSet<T> CreatePointSet<T>(IEnumerable<T> records) where T : I3DCoordinate
            => new PointSet3D<T>(records);

        public static I3DPointSet<T> CreatePointSet<T>(params T[] records) where T : I3DCoordinate
            => new PointSet3D<T>(records);

        public static I3DIndexedPointSet<T> CreateIndexedPointSet<T>(IEnumerable<T> records) where T : I3DCoordinate
            => new IndexedPointSet3D<T>(records);

        public static I3DPointSet<T> CreateEmptyPointSet<T>() where T : I3DCoordinate
            => new PointSet3D<T>(Enumerable.Empty<T>());
    }
    public static class PointsFromFileFactory
    {
        public static I3DPointSet<ILaserPoint> CreateLaserPointSet(FileInfo rxppath)
        {
            ArgumentHelper.AssertIsNotNull(rxppath, nameof(rxppath));

            // The comparison is exact and case-sensitive, so ".RXP" is rejected.
            if (rxppath.Extension != ".rxp")
                throw new ArgumentException(PointsLib.Localisation.locals.POINT_CLOUD_FILE_FORMAT_EXCEPTION, nameof(rxppath));

            if (!rxppath.Exists)
                throw new FileNotFoundException(rxppath.FullName);
                
            return PointCloud.CreateFromFile(rxppath.FullName).Cast<ILaserPoint>().AsI3DPointSet();
        }
    }
}
