/*
 * Holds the point cloud of one surveyed target, taken from a control point time association, and
 * narrows it with successive filters before estimating the target's centre. Each segmentation
 * passes a keep-predicate to partitionBy, which replaces Points, greys the rejected points and
 * stacks them so Undo and ResetPoints can bring them back. AllPoints keeps the initial set for
 * reflectance scaling. Process runs the association's processing commands in order against this
 * object, so each filter sees the result of the one before. Centre finding writes
 * CalculatedPosition back into the shared association and then refreshes its validity flag.
 */
using System;
using System.Linq;
using System.Collections.Generic;

using MathsLib;
using MathsFSharp;
using MathsFSharp.Matrix;

using PointsLib;
using PointsLib.Triangulations;
using PointsLib.Rendering;
using PointsLib.Registrations;
using PointsLib.Registrations.ICP;
using PointsLib.DataStructures;
using PointsLib.Maths;
using PointsLib.Targets.ProcessTargetCommands;
using PointsLib.FileHandling;
using PointsLib.ControlPoints.TimeAssociation;
using Utilities;
using PointsLib.PointCloudManipulation;
using static PointsLib.Localisation.locals;


namespace PointsLib.Targets
{
    /// <summary>
    /// Subclasses supply the time association and may override the normal and local-deviation
    /// segmentations, the validity hooks and the area computation.
    /// </summary>
    public abstract class Target
    {
        public IControlPointTimeAssociation TimeAssocation { get {return _time_assocation; } set { _time_assocation = value; } }
        
        /// <summary>
        /// Points is the current filtered subset, while AllPoints is fixed at construction and is
        /// never narrowed by partitionBy.
        /// </summary>
        public I3DPointSet<ITargetPoint> Points { get { return _points; } }
        public I3DPointSet<ITargetPoint> AllPoints { get { return _all_points; } }
        
        /// <summary>
        /// Largest reflectance over AllPoints, computed on first use and then cached, so the colour
        /// scale stays fixed while Points is filtered.
        /// </summary>
        private double maxReflectance
        {
            get
            {
                if (!_max_refelctance.HasValue)
                {
                    _max_refelctance = AllPoints.Max(tp => tp.Reflectance);
                }
                return _max_refelctance.Value; 
            }
        }
        /// <summary>
        /// Smallest reflectance over AllPoints, cached in the same way as the maximum.
        /// </summary>
        private double minReflectance 
        {
            get
            {
                if (!_min_refelctance.HasValue)
                {
                    _min_refelctance = AllPoints.Min(tp => tp.Reflectance);
                }
                return _min_refelctance.Value;
            }
        }

        // Fields //
        protected IControlPointTimeAssociation _time_assocation;
        private I3DPointSet<ITargetPoint> _points;
        private I3DPointSet<ITargetPoint> _all_points;
        /// <summary>
        /// Null until the first reflectance lookup and never cleared afterwards.
        /// </summary>
        private double? _max_refelctance;
        private double? _min_refelctance;

        protected Target(IControlPointTimeAssociation time_assocation)
        {
            if (time_assocation == null) { throw new ArgumentNullException("time_assocation"); }

            // Points starts as a new set built from the raw points, and AllPoints refers to that
            // same initial set; later filtering assigns new sets to _points and leaves _all_points
            // untouched.
            _points = PointSet3DFactory.CreatePointSet(time_assocation.RawPoints);
            _all_points = this.Points;

            _time_assocation = time_assocation;

            // Colouring comes after both point fields are set because the reflectance range reads
            // AllPoints.
            ColourAllPointsByReflectance();
        }

        public void Process()
        {
            // Commands run in listed order and each action receives this target, so filters and
            // centre finding compose step by step.
            foreach (var command in TimeAssocation.TrueShapeData.ProcessingCommands)
            {
                command.CreateTargetProcessingAction().Invoke(this);
            }
        }

        /// <summary>
        /// Normalised reflectance r = (value - min) / (max - min) in [0, 1] drives a ramp: red
        /// 255r, green 127.5r, blue 127.5(1 - r). Example: min 10, max 50, value 30 gives r = 0.5
        /// and roughly (128, 64, 64). When every point has the same reflectance r is taken as 0.
        /// </summary>
        public void ColourAllPointsByReflectance()
        {
            foreach (var pt in _points)
            {
                double r = (maxReflectance > minReflectance) ? (pt.Reflectance - minReflectance) / (maxReflectance - minReflectance) : 0.0;
                pt.Red = Convert.ToByte((255.0) * r);
                pt.Green = Convert.ToByte((255.0 / 2) * r);
                pt.Blue = Convert.ToByte((255.0) * (0.5 - 0.5 * r));
            }
        }

        /// <summary>
        /// Greys a point on a 0–200 scale of normalised reflectance, e.g. r = 0.5 gives (100, 100,
        /// 100). partitionBy applies it to rejected points, so they stand apart from the coloured
        /// ramp.
        /// </summary>
        public void ColourPointGreyByReflectance(ITargetPoint target_point)
        {
            double r = (maxReflectance > minReflectance) ? (target_point.Reflectance - minReflectance) / (maxReflectance - minReflectance) : 0.0;
            target_point.Red    = Convert.ToByte(200 * r);
            target_point.Green  = Convert.ToByte(200 * r);
            target_point.Blue   = Convert.ToByte(200 * r);
        }

        /// <summary>
        /// Takes a function f:US -> bool to split the point cloud into StatisticalOutliers or not.
        /// </summary>
        /// <param name="func"></param>
        protected void partitionBy(Func<ITargetPoint, bool> func)
        {
            if (func == null) { throw new ArgumentNullException(nameof(func)); }

            // Points for which func returns true form the new Points; if none do, Points becomes
            // an empty set rather than keeping the old points.
            var groups = _points.GroupBy(func);
            if (groups.Any(gp => gp.Key == true)) { _points = PointSet3DFactory.CreatePointSet(groups.FirstOrDefault(gp => gp.Key == true)); }
            else { _points = PointSet3DFactory.CreatePointSet(new List<ITargetPoint>()); }

            // Rejected points are greyed and pushed as one list, so a partition adds an Undo step
            // only when at least one point fails the predicate.
            if (groups.Any(gp => gp.Key == false)) 
            {
                foreach (var point in groups.FirstOrDefault(gp => gp.Key == false)) { ColourPointGreyByReflectance(point); }
                _points_removed.Push(PointSet3DFactory.CreatePointSet(groups.FirstOrDefault(gp => gp.Key == false)).ToList()); 
            }
        }

        // Logistics //

        /// <summary>
        /// Restores the previous points state.
        /// </summary>
        public void Undo()
        {
            if (_points_removed.Count == 0) { return; }

            // Adds back the most recently removed group. Restored points keep their grey colour
            // because nothing here re-applies the reflectance ramp.
            _points = PointSet3DFactory.CreatePointSet(_points.Union<ITargetPoint>(_points_removed.Pop()));
        }

        /// <summary>
        /// Removed groups, newest on top, one entry per partition that rejected points.
        /// </summary>
        private Stack<List<ITargetPoint>> _points_removed = new Stack<List<ITargetPoint>>();

        public void ResetPoints()
        {
            // Merges every removed group with the current points, restoring the set from before
            // all segmentations.
            _points = PointSet3DFactory.CreatePointSet(_points_removed.SelectMany(ps => ps).ToList().Union(_points));
            // OnChange runs before the stack is cleared; the base version only evaluates
            // positional validity and discards the result.
            OnChange();
            _points_removed.Clear();
        }

        protected virtual void OnChange()
        {
            CheckPositionalValidity();
        }

        // Pre-processing options //

        #region Segmentation

        public void SegmentByRange(double threshold)
        {
            // Compares squared distance from the true position with threshold squared, which
            // avoids a square root; threshold 2 keeps points whose squared distance is below 4.
            partitionBy(rc => (rc.AsVector3d() - this.TimeAssocation.TruePosition.AsVector3d()).SqMagnitude < threshold * threshold);
        }

        public void SegmentByReflectance(double threshold)
        {
            partitionBy(rc => rc.Reflectance >= threshold);
        }

        public void SegmentByReflectance()
        {
            // The Otsu threshold comes from the reflectances of the current Points rather than
            // AllPoints, so it depends on filters already applied.
            Histogram hist = new Histogram(this.Points.Select(pt => pt.Reflectance));
            SegmentByReflectance(hist.OtsuThreshold());
        }

        public void SegmentByEcho()
        {
            // Keeps only first and triple echoes and moves the rest to the removed stack.
            partitionBy(pcr => pcr.Echo == LaserEcho.First || pcr.Echo == LaserEcho.Triple);
        }

        public void SegementByDeviation(double threshold)
        {
            partitionBy(pcr => pcr.Deviation >= threshold);
        }

        public void SegmentByNeighbours(int minimum_number_of_neighbours, double search_radius, double partition_scale)
        {
            // The tree is built once from the points before partitioning. Each point passes if the
            // search, limited to that count and radius, returns at least the minimum number of
            // neighbours.
            ISpatialTree<ITargetPoint> tree = this.Points.SpatiallyPartionAtScale(partition_scale);
            partitionBy(pt => tree.FindKNearestNeighboursToPointWithinD(pt, minimum_number_of_neighbours, search_radius).Count() >= minimum_number_of_neighbours);
        }

        /// <summary>
        /// Filters the point cloud based on a set number of the nearest adjacent points and a threshold as the permitted angular deviation in the normals.
        /// </summary>
        /// <param name="number_of_adajcents">
        /// The number of adjacent vertices within the search radius to include.
        /// </param>
        /// <param name="radius">
        /// The search radius to include points away from the focussed vertex.
        /// </param>
        /// <param name="threshold">
        /// Use the erratic filtering method on the normals computed from the routine.
        /// </param>
        public virtual void SegmentByNormals(int number_of_adajcents, double radius, double threshold)
        {
            throw new NotImplementedException("SegmentByNormals");
        }

        public virtual void SegmentByLocalStandardDeviation(double local_muliplier_tolerance, int min_number_of_points, double search_radius)
        {
            throw new NotImplementedException("SegmentByLocalStandardDevaition");
        }

        #endregion

        #region CentreFinding
        
        public void CentreFindByMean()
        {
            // Unweighted centroid of the current Points, written into the shared association.
            this._time_assocation.CalculatedPosition = CoordinateFactory.Create3DCartesian(
                Points.MeanX, 
                Points.MeanY,
                Points.MeanZ);
                CheckValidity();
        }

        public void CentreFindByWeightedMean()
        {
            // The default weight is each point's distance from the true position, so points
            // farther away pull the centre harder.
            this.CentreFindByWeightedMean(rc => rc.AddVector(-1.0 * this._time_assocation.TruePosition.AsVector3d()).AsVector3d().Magnitude);
            CheckValidity();
        }

        public void CentreFindByWeightedMean(Func<ITargetPoint, double> w_func)
        {
            if (w_func == null) { throw new ArgumentNullException("w_func"); }

            // ToDictionary throws if the same point appears twice in Points.
            Dictionary<ITargetPoint, double> wts = Points.Select(pt => new {key = pt, value = w_func(pt)}).ToDictionary(dc => dc.key, dc => dc.value);
        
            double total_weight = wts.Values.Sum();
            
            // Weighted average per axis, e.g. x = 0 with weight 1 and x = 3 with weight 2 gives 6
            // / 3 = 2. A zero total weight makes the division yield NaN or infinity.
            double new_x = wts.Sum(pt => pt.Key.X * pt.Value) / total_weight;
            double new_y = wts.Sum(pt => pt.Key.Y * pt.Value) / total_weight;
            double new_z = wts.Sum(pt => pt.Key.Z * pt.Value) / total_weight;

            this._time_assocation.CalculatedPosition = CoordinateFactory.Create3DCartesian(new_x, new_y, new_z);
            CheckValidity();
        }

        #endregion

        /// <summary>
        /// Generates a planar search grid as a planar point-set.
        /// </summary>
        /// <param name="plane_normal"></param>
        /// <param name="search_radius"></param>
        /// <param name="spacing"></param>
        /// <param name="centre"></param>
        /// <returns></returns>
        protected I3DPointSet<PointXYZWithMetric> MakePlanarSearchGrid(Vector3d plane_normal, double search_radius, double spacing, I3DCoordinate centre)
        {
            // The grid has number_of_points+1 nodes per side and is forced to an even count, so it
            // spans number_of_points*spacing/2 on either side of the centre. Example: radius 1, spacing 0.3
            // gives 6, so 7×7 nodes from -0.9 to 0.9.
            int number_of_points = Convert.ToInt32(Math.Floor(2.0 * search_radius / spacing));
            number_of_points = (number_of_points % 2 == 0) ? number_of_points : ++number_of_points;

            Vector3d start = new Vector3d(-number_of_points * spacing / 2, -number_of_points * spacing / 2, 0);
            
            var unrotated = PointSet3DFactory.CreatePointSet(Enumerable.Range(0, number_of_points+1)
                .SelectMany(i => Enumerable.Range(0, number_of_points+1)
                .Select(j => new PointXYZWithMetric(i * spacing, j * spacing, 0, 0).AddVector(start))));

            // The grid is built in the xy plane, then rotated about the axis perpendicular to both
            // the plane normal and z by the angle between them, and finally shifted to the centre.
            var rot_axis = plane_normal.Cross(new Vector3d(0,0,1));    // Should be provided with the plane prefitting routine.
            Angle phi = Math.Acos(plane_normal.Dot(new Vector3d(0,0,1)) / plane_normal.Magnitude);

            return PointSet3DFactory.CreatePointSet(unrotated.Select(pt => pt.RotatePointAboutAxis(rot_axis, phi).AddVector(centre.AsVector3d())));
            
        }

        // Validity Options //
        protected bool CheckPositionalValidity()
        {
            // Valid when either check holds: more points than the permitted minimum, or a
            // calculated position whose DeltaL is under the permitted movement. Example: 5 points
            // against a minimum of 10 still pass if DeltaL is 0.01 and the limit is 0.05.
            if (new List<bool>
            {
                this.Points.Count() > this.TimeAssocation.MinPermittedPoints,
                this.TimeAssocation.CalculatedPosition != null && this.TimeAssocation.DeltaL < this.TimeAssocation.MaxiumumPermittedMovement
            }.Any(tf => tf == true))
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        protected virtual void CheckValidity()
        {
            // Stores the positional result on the shared association so the outcome of processing
            // can be read outside this target.
            TimeAssocation.IsValidByProcessing = CheckPositionalValidity();
        }

// Helper Functions //

        public virtual double ComputeProjectedArea(OrientedPlane projection_plane)
        {
            // Points are projected orthographically onto the given plane, giving 2D coordinates.
            var t_project = Projection2DFactory.CreateCustomOrthographicProjection(Points.Cast<I3DCoordinate>().AsI3DPointSet(), (x, y) => CoordinateFactory.Create2DCartesian(x, y), projection_plane);

            // Each Delaunay triangle is mapped back to its 2D vertices and placed at z = 0, and
            // the triangle areas are summed. The result is the planar area covered by the
            // triangulation of the projected points.
            return TriangulationFactory.DelaunayTriangulationFromProjection(t_project).Triangles.Select(tri =>
            {
                I2DCoordinate v1p = t_project.Corresponding2DPoint(tri.Vertex1);
                I2DCoordinate v2p = t_project.Corresponding2DPoint(tri.Vertex2);
                I2DCoordinate v3p = t_project.Corresponding2DPoint(tri.Vertex3);

                I3DCoordinate v1 = CoordinateFactory.Create3DCartesian(v1p.X, v1p.Y, 0);
                I3DCoordinate v2 = CoordinateFactory.Create3DCartesian(v2p.X, v2p.Y, 0);
                I3DCoordinate v3 = CoordinateFactory.Create3DCartesian(v3p.X, v3p.Y, 0);

                return TriangleFactory.CreateTriangle(v1, v2, v3);

            }).Sum(tr => tr.Area);
        }

        public virtual double ComputeProjectedArea()
        {
            // Uses a plane fitted to the current Points, so the area is measured on the target's
            // own best-fit surface.
            var plane = new OrientedPlane(PlaneFitting.FitPlaneToPoints(this.Points));
            return ComputeProjectedArea(plane);
        }

        public enum EnclosedPointType { Points, Reflectance };
    }
}
