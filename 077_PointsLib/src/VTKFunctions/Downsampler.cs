/*
 * Thins a 3D point cloud with vtkMaskPoints and returns the original point objects that survived,
 * not copies. The points are copied into VTK, masked at the given ratio, and read back as
 * coordinates. These are then matched to the input by comparing each axis rounded to five places,
 * so a returned set keeps each original point's other data.
 */
using Kitware.VTK;
using PointsLib.Monitoring;
using System.Collections.Generic;
using System.Linq;

namespace PointsLib.VTKFunctions
{
    public class Downsampler
    {
        private const int s_RandomMode = 2;

        public static I3DPointSet<IMonitorable> DownsamplePointCloud(I3DPointSet<IMonitorable> pointCloud, int ratio)
        {
            vtkPoints points = new vtkPoints();

            // Points are inserted in enumeration order, so VTK point ids follow the input order.
            foreach (var point in pointCloud)
            {
                points.InsertNextPoint(point.X, point.Y, point.Z);
            }

            vtkPolyData polydata = vtkPolyData.New();
            polydata.SetPoints(points);
            polydata.Update();

            vtkMaskPoints maskPoints = vtkMaskPoints.New();
            maskPoints.SetInputConnection(polydata.GetProducerPort());
            maskPoints.SetOnRatio(ratio);
            maskPoints.SetRandomMode(s_RandomMode);
            maskPoints.Update();

            List<IMonitorable> downsampledPoints = new List<IMonitorable>();

            vtkPolyData output = maskPoints.GetOutput();
            for (int i = 0; i < output.GetNumberOfPoints(); i++)
            {
                double[] point = output.GetPoint(i);
                // New monitoring points serve only as coordinate carriers for the comparison
                // below.
                downsampledPoints.Add(MonitoringPointFactory.CreateMonitoringPoint(point[0], point[1], point[2]));
            }

            RoundedPointEqualityComparer<I3DCoordinate> comparer = new RoundedPointEqualityComparer<I3DCoordinate>();

            // Each original point is compared with every kept point, so cost grows with the
            // product of both counts. Originals that round to the same position as a kept point
            // are all returned, and PLINQ does not keep the input order.
            var matchingOriginalPoints = pointCloud.AsParallel()
                .Where(originalPoint => downsampledPoints.Contains(originalPoint, comparer))
                .ToList();

            return matchingOriginalPoints.AsI3DPointSet();
        }

        /// <summary>
        /// Two points are equal when X, Y and Z each agree after rounding to five places; 0.123456
        /// and 0.123459 both round to 0.12346 and match.
        /// </summary>
        private class RoundedPointEqualityComparer<T> : IEqualityComparer<T> where T : I3DCoordinate
        {
            private const int s_DecimalPlaces = 5;

            public bool Equals(T x, T y)
            {
                return System.Math.Round(x.X, s_DecimalPlaces) == System.Math.Round(y.X, s_DecimalPlaces) &&
                       System.Math.Round(x.Y, s_DecimalPlaces) == System.Math.Round(y.Y, s_DecimalPlaces) &&
                       System.Math.Round(x.Z, s_DecimalPlaces) == System.Math.Round(y.Z, s_DecimalPlaces);
            }

            public int GetHashCode(T obj)
            {
                // Every object shares one hash, so points that compare equal always have equal
                // hashes; a hashed collection would then use Equals for every lookup.
                return 0; // Constant hash code for all objects
            }
        }
    }
}
