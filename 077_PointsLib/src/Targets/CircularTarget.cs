using MathsLib;
using PointsLib.Maths;
using PointsLib.PointCloudManipulation;
using PointsLib.DataStructures;
using PointsLib.ControlPoints.TimeAssociation;
using PointsLib.ControlPoints.ShapeData;

using System;
using System.Collections.Generic;
using System.Linq;

using static System.Math;

namespace PointsLib.Targets
{
    /// <summary>
    /// A control target that contains facing information like a circle.
    /// </summary>
    public class CircularTarget : Target
    {
        // Private fields
        private Vector3d _true_facing;
        private double _radius;
        private Vector3d scannerDirection { get; set; }
        private Vector3d _calculated_facing;

        // Properties - major calculated values (always computed)

        /// <summary>
        /// Gets the true facing in as a 3 vector.
        /// </summary>
        private Vector3d trueFacing { get { return _true_facing; } }

        /// <summary>
        /// Gets the radius.
        /// </summary>
        private double radius { get { return _radius; } }

        /// <summary>
        /// Gets the calculated facing via the normal to the target.
        /// Automatically updates the angular properties.
        /// </summary>
        private Vector3d calculatedFacing { 
            get { return _calculated_facing; } 
            // The setter requires CalculatedShapeData to be CalculatedFacingShapeData; otherwise
            // the cast throws. Assigning updates its angles relative to scannerDirection.
            set {
                _calculated_facing = value;
                ((CalculatedFacingShapeData)TimeAssocation.CalculatedShapeData).updateAngles(value, scannerDirection);
            } }

        // Constructors
        public CircularTarget(IControlPointTimeAssociation cpta) :base(cpta)
        {
            // The exact type must match, so subclasses of CircleShapeData are rejected.
            if (typeof(CircleShapeData) != cpta.TrueShapeData.GetType())
            {
                throw new ArgumentException("Time asscoation does not conatin correctlt type shape data");
            }

            // Points from the scanner to the true target position. It is used to orient the true
            // facing.
            scannerDirection = TimeAssocation.TruePosition.AsVector3d() - TimeAssocation.scannerPosition.AsVector3d();
            _radius = ((CircleShapeData)TimeAssocation.TrueShapeData).Radius;
            _true_facing = VectorAngleConversion.GetFacingVector((FacingShapeData)TimeAssocation.TrueShapeData, scannerDirection);
        }

        // Methods
        public override void SegmentByNormals(int number_of_adajcents, double radius, double threshold)
        {
            // The radius parameter sets the neighbour search distance. The target's own radius is
            // the property used by the weighting.
            ISpatialTree<I3DCoordinate> search_tree = Points.SpatiallyPartionAtScale(0.01);
            Dictionary<I3DCoordinate, double> metric = new Dictionary<I3DCoordinate, double>();

            // Get the points that have bad planes fit
            foreach (I3DCoordinate pt in Points)
            {
                var nearby_points = PointSet3DFactory.CreatePointSet<I3DCoordinate>(search_tree.FindKNearestNeighboursToPointWithinD(pt, number_of_adajcents, radius));
                // Points with too few neighbours get no metric, so the partition below always
                // excludes them.
                if (nearby_points.Count() >= number_of_adajcents)
                {
                    Vector3d normal = PlaneFitting.FitNormalToPoints(nearby_points);
                    // |cos| of the angle between fitted normal and true facing, in 0..1. The sign
                    // of the normal does not matter.
                    double surface_metric = Abs(normal.Dot(trueFacing.Normalised));
                    double centre_metric = CentreDistanceWeightingFunction(pt.AddVector(-1.0 * TimeAssocation.TruePosition.AsVector3d()).R);
                    metric[pt] = centre_metric * surface_metric;
                }
            }

            // Keeps points whose combined metric, in 0..1, is strictly above the threshold.
            partitionBy(rc => metric.ContainsKey((I3DCoordinate)rc) && metric[(I3DCoordinate)rc] > threshold);
        }

        /// <summary>
        /// Provides a estimate of the weighting of a point (between 0.0 and 1.0) based on how close it is to the centre of projection.
        /// The closer it is, the higher the weight. Likewise, the further it is, the smaller the weight. 
        /// This broadly is used to assume the probability that a point is on the targetm as the further the
        /// point is from the centre of the target, the higher the rate of change relative to the scan angle, 
        /// and thus greater chance that the normal was estimated incorrectly.
        /// </summary>
        /// <param name="distance"></param>
        /// <returns></returns>
        private double CentreDistanceWeightingFunction(double distance)
        {
            // 2.0 * radius / 2.0 equals radius, so the bands are [0, r/2) → 1, [r/2, r) →
            // logistic, ≥ r → 0. The logistic centre 1.4 is an absolute distance, not scaled by r.
            // For example, with r = 2 a point at 1.4 weighs 0.5.
            if (distance < radius / 2.0)
            {
                return 1.0;
            }
            else if (distance < 2.0 * radius / 2.0)
            {
                return 1.0 / (1.0 + Exp(10.0 * (distance - 1.4)));
            }
            else
            {
                return 0.0;
            }
        }

        public void CentreFindByEnclosedPoints(double search_radius, double spacing, EnclosedPointType type, Angle search_half_angle, Angle angular_separation)
        {
            if (search_radius <= 0)
            {
                throw new ArgumentException();
            }
            if (spacing <= 0)
            {
                throw new ArgumentException();
            }
            Vector3d normal = PlaneFitting.FitNormalToPoints(Points);
            // The grid count is rounded up to even. Example: search_radius 1, spacing 0.3 gives
            // floor 6 → 6, a 7x7 grid from -0.9 in steps of 0.3, reaching 0.9.
            int number_of_points = Convert.ToInt32(Floor(2.0 * search_radius / spacing));
            number_of_points = number_of_points % 2 == 0 ? number_of_points : number_of_points + 1;
            var start = new Vector3d(-(number_of_points / 2) * spacing, -(number_of_points / 2) * spacing, 0);

            I3DPointSet<PointXYZWithMetric> candidate_centres = 
                PointSet3DFactory.CreatePointSet(
                    (from i in Enumerable.Range(0, number_of_points + 1)
                     from j in Enumerable.Range(0, number_of_points + 1)
                     select new PointXYZWithMetric(i * spacing, j * spacing, 0.0, 0.0)
                        .AddVector(start))
                );
            // Drops grid points farther than search_radius from the local origin.
            candidate_centres = PointSet3DFactory.CreatePointSet((
                from point in candidate_centres
                where point.R <= search_radius
                select point));

            // Now rotate to be on the surface
            Vector3d rot_axis = normal.Cross(new Vector3d(0, 0, 1.0));
            // Rotates grid normal from +Z onto the fitted plane normal. The grid is then shifted
            // to the true position.
            Angle phi = (Angle)Acos(normal.Dot(new Vector3d(0, 0, 1.0)) / normal.Magnitude);

            candidate_centres = PointSet3DFactory.CreatePointSet(
                from point in candidate_centres
                select point.RotatePointAboutAxis(rot_axis, phi).AddVector(TimeAssocation.TruePosition.AsVector3d())
            );

            switch (type)
            {

                // The metric is the number of target points within the target radius of each
                // candidate.
                case EnclosedPointType.Points:
                    candidate_centres = PointSet3DFactory.CreatePointSet(from cent in candidate_centres
                                      select new PointXYZWithMetric(
                                          cent.X,
                                          cent.Y,
                                          cent.Z,
                                          (from pt in Points where ((I3DCoordinate)pt).AddVector(-1.0 * cent.AsVector3d()).R <= radius select pt)
                                          .Count()
                                      ));
                    break;
                // Every point must be an ILaserPoint or the cast throws. The metric is their
                // summed reflectance within the target radius.
                case EnclosedPointType.Reflectance:
                    candidate_centres = PointSet3DFactory.CreatePointSet(from cent in candidate_centres
                                      select new PointXYZWithMetric(
                                          cent.X,
                                          cent.Y,
                                          cent.Z,
                                          ( from pt in Points where ((I3DCoordinate)pt).AddVector(-1.0 * cent.AsVector3d()).R <= radius select pt)
                                          .Sum((pt)=>((ILaserPoint)pt).Reflectance)
                                      ));
                    break;
            }

            // Any other type leaves every metric at 0. The highest-metric candidate becomes the
            // calculated position.
            TimeAssocation.CalculatedPosition = candidate_centres.MaxElement((cent) => cent.Metric);
            CheckValidity();
        }
    }
}
