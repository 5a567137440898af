/*
 * Locates a rectangular target in a scanned point cloud by comparing its points with the expected
 * length, width, facing and axis read from the control point time association. The constructor
 * takes these from the true shape data and derives the scanner-to-target direction.
 * SegmentByNormals keeps points whose local plane matches the true facing, weighted by
 * CentreDistanceWeightingFunction so points far from the expected centre drop out.
 * CentreFindByEnclosedPoints then slides and rotates a length-by-width window over a planar grid.
 * It writes the best centre to the time association and the facing and axis to its calculated
 * shape data.
 */
using MathsLib;
using PointsLib.ControlPoints.ShapeData;
using PointsLib.DataStructures;
using PointsLib.Maths;
using PointsLib.PointCloudManipulation;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections.Concurrent;
using System.Collections.Immutable;

namespace PointsLib.Targets
{
    public class RectangularTarget : Target
    {
        private Vector3d scannerDirection { get; set; }

        /// <summary>
        /// The true pair is fixed by the constructor; the calculated pair stays null until
        /// CentreFindByEnclosedPoints assigns it.
        /// </summary>
        private Vector3d _true_facing, _true_axis, _calculated_facing, _calculated_axis;
        private Vector3d trueFacing { get { return _true_facing; } } //get surface normal at centre of target (will be approximated by shape data in time association)
        private Vector3d trueAxis { get { return _true_axis; } } //get surface axis of cetnre of target
        /// <summary>
        /// Only stores the value; the angles in the calculated shape data are pushed later, when
        /// the axis is set.
        /// </summary>
        private Vector3d calculatedFacing
        {
            get { return _calculated_facing; }
            set
            {
                _calculated_facing = value;
            }
        }
        /// <summary>
        /// The backing field is assigned before the null check, so a set that throws still leaves
        /// the new axis stored. On success the facing, this axis and the scanner direction go to
        /// the calculated shape data, which must cast to CalculatedAxisFacingShapeData.
        /// </summary>
        [ApplicationDevelopmentAttribute("Axis angles update", "Computing the rotation oabout facing angle requires both the faing and the axis.  Facing must be set first if the axis is updated")]

        private Vector3d calculateAxis
        {
            get { return _calculated_axis; }
            set
            {
                _calculated_axis = value;
                if (calculatedFacing != null)
                {
                    ((CalculatedAxisFacingShapeData)TimeAssocation.CalculatedShapeData).updateAngles(calculatedFacing, value, scannerDirection);
                }
                else
                {
                    throw new InvalidOperationException("Axis update requires the facing to be calculated.  compute this.calculatedFacing befroe setting this.calculatedAxis");
                }
            }
        }

        private double _length, _width;
        private double length { get { return _length; } }
        private double width { get { return _width; } }

        public RectangularTarget(ControlPoints.TimeAssociation.IControlPointTimeAssociation time_associtaion) : base(time_associtaion)
        {
            // The types are compared for equality, so a subclass of RectangleShapeData is rejected
            // too.
            if (typeof(RectangleShapeData) != time_associtaion.TrueShapeData.GetType()) { throw new ArgumentException("Time asscoation does not contian correctly typed shape data"); }
            scannerDirection = TimeAssocation.TruePosition.AsVector3d() - TimeAssocation.scannerPosition.AsVector3d();
            _length = ((RectangleShapeData)TimeAssocation.TrueShapeData).Length;
            _width = ((RectangleShapeData)TimeAssocation.TrueShapeData).Width;
            // Facing and axis are derived relative to scannerDirection, so it must be assigned
            // first.
            _true_facing = VectorAngleConversion.GetFacingVector((AxisFacingShapeData)TimeAssocation.TrueShapeData, scannerDirection);
            _true_axis = VectorAngleConversion.GetAxisVector((AxisFacingShapeData)TimeAssocation.TrueShapeData, scannerDirection);
        }


        /// <summary>
        /// Points with fewer than number_of_adajcents neighbours within radius get no metric entry
        /// and end up on the rejected side of partitionBy.
        /// </summary>
        public override void SegmentByNormals(int number_of_adajcents, double radius, double threshold)
        {
            ISpatialTree<I3DCoordinate> spatial_partion = Points.SpatiallyPartionAtScale(0.01);

            Dictionary<I3DCoordinate, double> metric = new Dictionary<I3DCoordinate, double>();

            foreach (ITargetPoint filt_pt in Points)
            {
                I3DPointSet<I3DCoordinate> adjacents = PointSet3DFactory.CreatePointSet(spatial_partion.FindKNearestNeighboursToPointWithinD(filt_pt, number_of_adajcents, radius));
                // The absolute dot product ignores which way the fitted normal points; for a unit
                // fitted normal it is 1 when the local plane is parallel to the target face.
                if (adjacents.Count() >= number_of_adajcents)
                {
                    //find the normal estimate
                    double cos_normal_angle = Math.Abs(PlaneFitting.FitNormalToPoints(adjacents).Dot(trueFacing.Normalised));

                    //then calculate the weighting metric
                    double centre_metric = CentreDistanceWeightingFunction(filt_pt.AddVector(-1.0 * TimeAssocation.TruePosition.AsVector3d()));

                    metric[filt_pt] = centre_metric * cos_normal_angle;
                }
            }

            partitionBy(rc => metric.ContainsKey(rc) && metric[rc] > threshold);
        }

        /// <summary>
        /// Weights an offset from the true centre using its parts along the true axis and across it
        /// (axis cross facing). A part adds its full absolute value to dist only once it passes the
        /// half size on that side, so inside the rectangle dist is 0 and the weight is 1.
        /// </summary>
        private double CentreDistanceWeightingFunction(I3DCoordinate distance_from_centre)
        {

            //find the distance along the axis and across the plane
            Vector3d V_hat = (this.trueAxis.Normalised).Cross(this.trueFacing.Normalised);
            double dist_axis = this.trueAxis.Normalised.Dot(distance_from_centre.AsVector3d());
            double dist_across = V_hat.Dot(distance_from_centre.AsVector3d());

            double dist = Math.Sqrt(Math.Pow(Math.Abs(dist_axis) - this.length / 2.0 > 0.0 ? Math.Abs(dist_axis) : 0.0, 2) + Math.Pow(Math.Abs(dist_across) - this.width / 2.0 > 0.0 ? Math.Abs(dist_across) : 0.0, 2));

            // Example with length 0.2 and width 0.1: 0.07 across and 0 along gives dist 0.07,
            // under the cutoff 0.1, so the result is 1/(1+e^-3.3), about 0.96; any offset beyond
            // 0.1 along the axis returns 0.
            if (dist > (length > width? length: width) / 2.0)
            {
                return 0.0;
            }
            else if (dist > 0.0)
            {
                return 1.0 / (1.0 + Math.Exp(10.0 * (dist - 0.4)));
            }
            else
            {
                return 1.0;
            }

        }
        /// <summary>
        /// All four numeric arguments must be positive. A single normal is fitted to every current
        /// point, so points left off the target tilt the search plane.
        /// </summary>
        public void CentreFindByEnclosedPoints(double search_radius, double spacing, EnclosedPointType type, Angle search_half_angle, Angle angular_separation)
        {

            if (search_radius <= 0.0)
            {
                throw new ArgumentException("search_radius");
            }
            if (spacing <= 0.0)
            {
                throw new ArgumentException("spacing");
            }
            if ((double)search_half_angle <= 0.0)
            {
                throw new ArgumentException("search_half_angle");
            }
            if ((double)angular_separation <= 0.0)
            {
                throw new ArgumentException("anagular_separation");
            }

            Vector3d normal = PlaneFitting.FitNormalToPoints(Points);

            var search_grid_base = MakePlanarSearchGrid(normal, search_radius, spacing, TimeAssocation.TruePosition);
            var search_grid = PointSet3DFactory.CreatePointSet(search_grid_base.Where(pt => pt.R <= search_radius));

            //calculated the rotated centre locations
            if (Math.Abs(trueAxis.AngleBetween(normal).InDegrees) > 5.0)
            {
                // Reached only when the true axis is over 5 degrees from the fitted normal; nearer
                // to parallel the cross product is near zero. u_hat is the true axis projected
                // into the fitted plane and v_hat lies across it.
                Vector3d v_hat = trueAxis.Cross(normal).Normalised; //The approximate axis
                Vector3d u_hat = normal.Cross(v_hat).Normalised; //The approximate axis

                // Angles are symmetric about 0 and rounded up to cover the half angle: half angle
                // 10 and separation 3 give ceil(3.33) = 4, num_steps 8, nine angles from -12 to
                // +12.
                int num_steps = (int)(2.0 * Math.Ceiling((double)search_half_angle / (double)angular_separation));

                List<Angle> angles = Enumerable.Range(0, num_steps + 1).Select(i => new Angle((double)(-(double)num_steps * angular_separation) / 2.0 + (double)((double)i * angular_separation))).ToList();

                //for each angle
                angles.ForEach(th => 
                {
                    Vector3d U_hat = u_hat.RotateAboutAxisByAngle(normal, th).Normalised;
                    Vector3d V_hat = v_hat.RotateAboutAxisByAngle(normal, th).Normalised;

                    System.Console.WriteLine("Current iteration: " + th.InDegrees + "Deg");

                    // A point is inside when its offset from the grid centre projects within
                    // length/2 on U_hat and width/2 on V_hat. Metric and BestAxis change only on a
                    // strict gain, so ties keep the earliest angle; any other type leaves metrics
                    // unchanged.
                    switch (type)
                    {
                        case EnclosedPointType.Points:

                            //foreach gridpooint, count the number of points, store the best based on the number of containing points
                            foreach (var search_centre in search_grid)
                            {
                                // The window is length along the rotated axis and width across it.
                                // Both sides of the centre are bounded.
                                int num_in_bounds = Points.AsParallel().Where(pt => Math.Abs((pt.AsVector3d() - search_centre.AsVector3d()).Dot(U_hat)) <= length / 2.0 && Math.Abs((pt.AsVector3d() - search_centre.AsVector3d()).Dot(V_hat)) <= width / 2.0).Count();

                                //check if better, then store the new best axis and the new best number of points within the bounds
                                if (search_centre.Metric < num_in_bounds)
                                {
                                    search_centre.Metric = num_in_bounds;
                                    search_centre.BestAxis = U_hat;
                                }
                            }

                            break;

                        case EnclosedPointType.Reflectance:

                            //foreach gridpooint, count the number of points, store the best based on the number of containing points
                            foreach (var search_centre in search_grid)
                            {
                                double num_in_bounds = Points.AsParallel().Where(pt => Math.Abs((pt.AsVector3d() - search_centre.AsVector3d()).Dot(U_hat)) <= length / 2.0 && Math.Abs((pt.AsVector3d() - search_centre.AsVector3d()).Dot(V_hat)) <= width / 2.0).Sum(p => p.Reflectance);

                                //check if better, then store the new best axis and the new best reflectance within the bounds
                                if (search_centre.Metric < num_in_bounds)
                                {
                                    search_centre.Metric = num_in_bounds;
                                    search_centre.BestAxis = U_hat;
                                }
                            }

                            break;

                        default:
                            break;
                    }

                });

                //find the cetnre with the maximum metric (number of points/ most relfectance)

                //Find the appropriate target
                double max_metric = search_grid.Max(cent => cent.Metric);
                // Every centre sharing the top metric is kept, and the position and axis written
                // below are their averages.
                List<PointXYZWithMetric> found_centres = search_grid.AsParallel().Where(cent => cent.Metric == max_metric).AsParallel().ToList();

                TimeAssocation.CalculatedPosition = CoordinateFactory.Create3DCartesian(found_centres.Select(cent => cent.AsVector3d()).ToList().Average());

                // The facing must be set first, because the axis setter throws while
                // calculatedFacing is null.
                calculatedFacing = normal;
                calculateAxis = found_centres.Select(cent => cent.BestAxis).ToList().Average();
            }
            else
            {
                // No calculated position, facing or axis is written in this case.
                TimeAssocation.IsValidByProcessing = false;
                System.Console.WriteLine("Target fallen over\nAxis: \n");
            }

        }

    }
}
