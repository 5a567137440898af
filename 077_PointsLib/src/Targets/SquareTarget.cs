/*
 * Finds a square target in a scanned point cloud using the expected side length, facing and axis
 * read from the control point time association. The constructor takes these from square shape data
 * and derives the scanner-to-target direction. Points can be segmented by how uniform their local
 * squared range is or by how closely local fitted normals match the true facing. FacingFindByPlane
 * and CentreFindByEnclosedPoints then estimate facing, centre and axis. Each of the two
 * calculated-vector setters pushes the new value into the calculated shape data.
 */
using MathsLib;
using PointsLib.ControlPoints.ShapeData;
using PointsLib.DataStructures;
using PointsLib.Images;
using PointsLib.Maths;
using PointsLib.Outlines;
using PointsLib.PointCloudManipulation;
using System;
using System.Collections.Generic;
using System.Linq;

namespace PointsLib.Targets
{
    public class SquareTarget : Target
    {
        /// <summary>
        /// Runs from the scanner position to the true target position; set once in the constructor.
        /// </summary>
        private Vector3d scannerDirection { get; set; }

        private Vector3d _true_facing, _true_axis, _calculated_facing, _calculated_axis;
        private Vector3d trueFacing { get { return _true_facing; } } //get surface normal at centre of target (will be approximated by shape data in time association)
        private Vector3d trueAxis { get { return _true_axis; } } //get surface axis of cetnre of target
        /// <summary>
        /// Each set pushes the new facing with the currently stored axis, which is still null
        /// unless an axis was set before; setting the axis afterwards pushes the pair again.
        /// </summary>
        private Vector3d calculatedFacing
        {
            get { return _calculated_facing; }
            set
            {
                _calculated_facing = value;
                ((CalculatedAxisFacingShapeData)TimeAssocation.CalculatedShapeData).updateAngles(value, calculatedAxis, scannerDirection);
            }
        }
        /// <summary>
        /// Assigns the field before checking the facing, so a set that throws still keeps the new
        /// axis. The calculated shape data must cast to CalculatedAxisFacingShapeData.
        /// </summary>
        [ApplicationDevelopmentAttribute("Axis angles update", "Computing the rotation oabout facing angle requires both the faing and the axis.  Facing must be set first if the axis is updated")]

        private Vector3d calculatedAxis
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
        private double _length;
        private double length { get { return  _length; } }

        //constructor from an type checked control point time association
        public SquareTarget(ControlPoints.TimeAssociation.IControlPointTimeAssociation time_associtaion) : base(time_associtaion)
        {
            // Exact type equality, so a subclass of SquareShapeData is rejected.
            if (typeof(SquareShapeData) != time_associtaion.TrueShapeData.GetType()) { throw new ArgumentException("Time asscoation does not contian correcttly typed shape data"); }
            scannerDirection = TimeAssocation.TruePosition.AsVector3d() - TimeAssocation.scannerPosition.AsVector3d();
            _length = ((SquareShapeData)TimeAssocation.TrueShapeData).Length;
            // Needs scannerDirection, which is why it is assigned above.
            _true_facing = VectorAngleConversion.GetFacingVector((AxisFacingShapeData)TimeAssocation.TrueShapeData, scannerDirection);
            _true_axis = VectorAngleConversion.GetAxisVector((AxisFacingShapeData)TimeAssocation.TrueShapeData, scannerDirection);
        }

        /// <summary>
        /// Creates a reflectance image kernal according to the model
        /// </summary>
        /// <param name="horizontal_pixel_size">The rough horizontal pixel size for teh reflectance image being made</param>
        /// <param name="vertical_pixel_size">The rough vertical pixel size for teh reflectance image being made</param>
        public IDoubleImage CreateModelKernal(double horizontal_pixel_size, double vertical_pixel_size)
        {
            // Each side gets floor(length / pixel size) pixels, all 1.0: length 0.1 and pixel size
            // 0.03 give 3 by 3, and a pixel larger than length gives 0.
            int hor_size = (int)Math.Floor(length / horizontal_pixel_size);
            int ver_size = (int)Math.Floor(length / vertical_pixel_size);

            return new DoubleImage(Enumerable.Range(0, hor_size * ver_size).Select(i => 1.0).To2DArray(hor_size), horizontal_pixel_size, vertical_pixel_size);
        }

        public override void SegmentByLocalStandardDeviation(double local_muliplier_tolerance, int min_number_of_points, double search_radius)
        {
            Points.Variance(pt => pt.X * pt.X + pt.Y * pt.Y + pt.Z * pt.Z);

            ISpatialTree<ITargetPoint> spatial_partion = Points.SpatiallyPartionAtScale(search_radius / 10.0);

            Dictionary<ITargetPoint, double?> metric = new Dictionary<ITargetPoint, double?>();

            foreach (ITargetPoint target_point in Points)
            {
                List<ITargetPoint> nearest_nbrs = spatial_partion.FindKNearestNeighboursToPointWithinD(target_point, min_number_of_points, search_radius).ToList();
                // The point joins its own list, so the test below needs at least
                // min_number_of_points neighbours from the query, and the variance includes the
                // point itself.
                nearest_nbrs.Add(target_point);
                if (nearest_nbrs.Count >= min_number_of_points + 1)
                {
                    // The variance is of x²+y²+z², the squared distance from the coordinate
                    // origin. Add throws on a point equal to one already stored.
                    metric.Add(target_point, nearest_nbrs.Variance(tp => tp.X * tp.X + tp.Y * tp.Y + tp.Z * tp.Z));
                }
                else //leave it out if there aren't enough points
                {
                    metric.Add(target_point, null);
                }
            }

            // Mean local variance times the multiplier squared, so the multiplier scales a
            // standard deviation: mean 4e-6 and multiplier 1.5 give 9e-6. If no point had a
            // variance, Average throws on the empty sequence.
            double threshold = metric.Values.Where(mv => mv != null).Select(mv => mv.Value).Average() * local_muliplier_tolerance * local_muliplier_tolerance;

            // Points without a variance are rejected, as are those above the threshold.
            partitionBy(pt => metric[pt] != null && metric[pt] <= threshold);
        }

        public void FacingFindByPlane()
        {
            Plane plane = PlaneFitting.FitPlaneToPoints(Points);

            // The fitted normal's sign is arbitrary; it is oriented to have a non-negative dot
            // product with the scanner-to-target direction. The facing setter then pushes it with
            // the stored axis.
            if (plane.Normal.Dot(scannerDirection) < 0.0)
            {
                calculatedFacing = -1.0 * plane.Normal.Normalised;
                return;
            }
            else
            {
                calculatedFacing = plane.Normal.Normalised;
                return;
            }

        }

        public override void SegmentByNormals(int number_of_adajcents, double radius, double threshold)
        {
            ISpatialTree<I3DCoordinate> spatial_partion = Points.SpatiallyPartionAtScale(0.05);

            Dictionary<I3DCoordinate, double> metric = new Dictionary<I3DCoordinate, double>();

            foreach (ITargetPoint filt_pt in Points)
            {
                I3DPointSet<I3DCoordinate> adjacents = PointSet3DFactory.CreatePointSet(spatial_partion.FindKNearestNeighboursToPointWithinD(filt_pt, number_of_adajcents, radius));
                if (adjacents.Count() >= number_of_adajcents)
                {
                    // No centre weighting here: the score is just the absolute cosine between the
                    // local fitted normal and the true facing.
                    double value = Math.Abs(PlaneFitting.FitNormalToPoints(adjacents).Dot(trueFacing.Normalised));
                    metric[filt_pt] = value;
                }
            }

            partitionBy(rc => metric.ContainsKey(rc) && metric[rc] > threshold);
        }


        /// <summary>
        /// Uses length for both half sizes; dist 0 gives weight 1 and dist above length/2 gives 0.
        /// </summary>
        private double CentreDistanceWeightingFunction(I3DCoordinate distance_from_centre)
        {

            //find the distance along the axis and across the plane
            Vector3d V_hat = (this.trueAxis.Normalised).Cross(this.trueFacing.Normalised);
            double dist_axis = this.trueAxis.Normalised.Dot(distance_from_centre.AsVector3d());
            double dist_across = V_hat.Dot(distance_from_centre.AsVector3d());

            double dist = Math.Sqrt(Math.Pow(dist_axis - this.length / 2.0 > 0.0 ? dist_axis : 0.0, 2) + Math.Pow(dist_across - this.length / 2.0 > 0.0 ? dist_across : 0.0, 2));

            if (dist > this.length / 2.0)
            {
                return 0.0;
            }
            else if (dist > 0.0)
            {
                // Logistic curve reaching 0.5 at dist 0.4: dist 0.05 gives 1/(1+e^-3.5), about
                // 0.97.
                return 1.0 / (1.0 + Math.Exp(10.0 * (dist - 0.4)));
            }
            else
            {
                return 1.0;
            }

        }
        /// <summary>
        /// All four numeric arguments must be positive; the window is length by length in both
        /// rotated directions.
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

            // Fitted once to every current point, so stray points tilt the grid plane and the
            // rotation axis.
            Vector3d normal = PlaneFitting.FitNormalToPoints<ITargetPoint>(Points);

            var search_grid_base = MakePlanarSearchGrid(normal, search_radius, spacing, TimeAssocation.TruePosition);
            var search_grid = PointSet3DFactory.CreatePointSet(search_grid_base.Where(pt => pt.R <= search_radius));

            //calculated the rotated centre locations
            if (Math.Abs(trueAxis.AngleBetween(normal).InDegrees) > 5.0)
            {
                // Needs the true axis over 5 degrees from the normal, or this cross product is
                // near zero. u_hat is then the true axis projected into the fitted plane, with
                // v_hat across it.
                Vector3d v_hat = trueAxis.Cross(normal).Normalised; //The approximate axis
                Vector3d u_hat = normal.Cross(v_hat).Normalised; //The approximate axis

                // Half angle 5 and separation 2 give ceil(2.5) = 3, num_steps 6, and seven angles
                // from -6 to +6.
                int num_steps = (int)(2.0 * Math.Ceiling((double)search_half_angle / (double)angular_separation));

                List<Angle> angles = Enumerable.Range(0, num_steps + 1).Select(i => new Angle((double)(-(double)num_steps * angular_separation) / 2.0 + (double)((double)i * angular_separation))).ToList();

                //for each angle
                angles.ForEach(th =>
                {
                    Vector3d U_hat = u_hat.RotateAboutAxisByAngle(normal, th).Normalised;
                    Vector3d V_hat = v_hat.RotateAboutAxisByAngle(normal, th).Normalised;

                    System.Console.WriteLine("Current iteration: " + th.InDegrees + "Deg");

                    // A centre's Metric and BestAxis change only on a strict gain, so ties keep
                    // the first angle; a type not listed leaves every metric as it was.
                    switch (type)
                    {
                        case EnclosedPointType.Points:

                            //foreach gridpooint, count the number of points, store the best based on the number of containing points
                            foreach (var search_centre in search_grid)
                            {
                                // Both projections are bounded on both sides of the centre.
                                int num_in_bounds = Points.AsParallel().Where(pt => Math.Abs((pt.AsVector3d() - search_centre.AsVector3d()).Dot(U_hat)) <= length / 2.0 && Math.Abs((pt.AsVector3d() - search_centre.AsVector3d()).Dot(V_hat)) <= length / 2.0).Count();

                                //check if better, then store the new best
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
                                double num_in_bounds = Points.AsParallel().Where(pt => Math.Abs((pt.AsVector3d() - search_centre.AsVector3d()).Dot(U_hat)) <= length / 2.0 && Math.Abs((pt.AsVector3d() - search_centre.AsVector3d()).Dot(V_hat)) <= length / 2.0).Sum(p => p.Reflectance);

                                //check if better, then store the new best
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
                // All centres tied at the top metric are kept; their positions and best axes are
                // averaged below.
                List<PointXYZWithMetric> found_centres = (from cent in search_grid where cent.Metric == max_metric select cent).AsParallel().ToList();

                TimeAssocation.CalculatedPosition = CoordinateFactory.Create3DCartesian(found_centres.Select(cent => cent.AsVector3d()).ToList().Average());

                // Facing first: its setter pushes it with the previous axis, then the axis setter,
                // which throws on a null facing, pushes the final pair.
                calculatedFacing = normal;
                calculatedAxis = found_centres.Select(cent => cent.BestAxis).ToList().Average();
            }
            else
            {
                // Marks the target invalid and leaves the calculated position, facing and axis
                // untouched.
                TimeAssocation.IsValidByProcessing = false;
                System.Console.WriteLine("Target fallen over\nAxis: \n");
            }

        }

    }

}
