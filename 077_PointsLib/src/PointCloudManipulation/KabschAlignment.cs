/*
 * Estimates rotation and scale between two clouds from small, ranked samples. Each cloud is
 * reduced to the fraction of points with the lowest neighbourhood score, then united with its own
 * reflection through the origin. Match then repeats a cycle: rotate the match sample by the last
 * fitted rotation, pair every reference point with its nearest match point, record the RMS
 * residual and fit a new rotation, which is pushed onto a stack. The cycle stops once the residual
 * stops changing. The stacked rotations are multiplied into RotationMatrix, and a median size
 * ratio gives Scaling; these are the only two values set on the output.
 */
using PointsLib.DataStructures;
using MathsLib;
using PointsLib;
using System;
using System.Collections.Generic;
using System.Linq;

namespace PointsLib.PointCloudManipulation
{
    /// <summary>
    /// Aligns by fitting rotations to nearest-point pairs between sparse, reflected samples of both
    /// clouds, then reports a scale from the paired points' distances from the origin.
    /// </summary>
    [PointsLibScanToScanAlignmentMethodologyAttribute("KABSCH_SCAN_TO_SCAN")]
    public class KabschAlignment<T> where T : IDeepCloneable3DCoordinate<T>
    {
        private const double OCTREE_SCALE = 0.025;
        private readonly I3DPointSet<T> _reference_set;
        private readonly I3DPointSet<T> _match_set;
        /// <summary>
        /// Product of every pushed rotation. A stack enumerates newest first, so after pushes R1,
        /// R2 and R3 this yields I·R3·R2·R1. The stack is never cleared, so repeated Match calls
        /// keep multiplying in rotations from earlier calls.
        /// </summary>
        private RealMatrix RotationMatrix
        {
            get
            {
                var initial = RealMatrix.CreateIdentity(3);
                if (this._matrix_stack == null)
                    return initial;
                return this._matrix_stack.Aggregate(initial, (acc,rot)=> acc*rot);
            }
        }
        private Random _random_gen;
        private Stack<RealMatrix> _matrix_stack;
        /// <summary>
        /// Diagonal −1 matrix: multiplying by it sends (x, y, z) to (−x, −y, −z), a point
        /// reflection through the origin.
        /// </summary>
        private readonly RealMatrix _inverse;

        public KabschAlignment(I3DPointSet<T> cloud1, I3DPointSet<T> cloud2) 
        {

            if (cloud1 == null)
                throw new ArgumentNullException(nameof(cloud1));
            if (cloud2 == null)
                throw new ArgumentNullException(nameof(cloud2));

            this._inverse = RealMatrix.CreateDiagonalMatrix(new double[] { -1, -1, -1 });

            this._reference_set = cloud1;
            this._match_set = cloud2;
            this._random_gen = new Random();
            this._matrix_stack = new Stack<RealMatrix>();
        }

        public I3DCalibratedPointSet<T> Match()
        {
            // The two seeds differ, so the loop runs at least once. It stops when consecutive
            // residuals differ by no more than 1e-6.
            var starting_value = 1000.0; //chosen because it is easy
            var residual = 60.0;
            var tilt = RealMatrix.CreateIdentity(3);
            var reference_sample = this.sampleCloudAndReflect(this._reference_set, 0.005).AsI3DPointSet();
            var match_sample = this.sampleCloudAndReflect(this._match_set, 0.005).AsI3DPointSet();

            while (Math.Abs(starting_value - residual) > 0.000001)
            {
                starting_value = residual;
                // The first pass rotates by identity. Each later pass applies the rotation fitted
                // in the previous pass, so the sample has taken every pushed rotation except the
                // newest.
                match_sample = match_sample.RotateBy(tilt).AsI3DPointSet();
                var step = this.matchStep(reference_sample, match_sample, starting_value);
                tilt = step.Item2;
                residual = step.Item1;
                this._matrix_stack.Push(tilt);
            }

            // Scaling is set from the median ratio of each reference point's distance from the
            // origin to its nearest matched point's, taken from the final samples.
            var scale = rcfStep(reference_sample,match_sample);
            var output = CalibratedPointSet.CreateCalibratedPointSet(this._match_set);
            output.RotationMatrix = this.RotationMatrix;
            output.Scaling = scale;
            return output;
        }

        private double rcfStep(I3DPointSet<T> current_reference_sample, I3DPointSet<T> current_matching_sample)
        {
            var current_matching_tree = current_matching_sample.SpatiallyPartionAtScale(OCTREE_SCALE);
            return current_reference_sample.AsParallel()
                                           .Select(rc => new { Original = rc, Match = current_matching_tree.FindClosestPoint(rc) })
                                           .ToDictionary(kvp => kvp.Original, kvp => kvp.Match)
                                           // Both samples are reflected through the origin, so these distances give their sizes;
                                           // Scaling is a determinant, so the ratio is cubed.
                                           .Median(kvp=>Math.Pow(kvp.Key.R / kvp.Value.R, 3));
        }

        /// <summary>
        /// One pass: builds a tree over the current match sample, pairs each reference point with
        /// its nearest match point, and returns the RMS distance of those pairs together with the
        /// rotation fitted to them. ToDictionary throws if a reference point occurs twice.
        /// </summary>
        private Tuple<double,RealMatrix> matchStep(I3DPointSet<T> current_reference_sample, I3DPointSet<T> current_matching_sample, double old_residual)
        {
            var current_matching_tree = current_matching_sample.SpatiallyPartionAtScale(OCTREE_SCALE);
            var correspondance_dictionary = current_reference_sample.AsParallel()
                                                                    .Select(rc=> new {Original = rc, Match = current_matching_tree.FindClosestPoint(rc)})
                                                                    .ToDictionary(kvp => kvp.Original, kvp => kvp.Match);

            // RMS distance: distances 3 and 4 give √((9+16)/2) ≈ 3.54.
            var residual = Math.Sqrt(correspondance_dictionary.Sum(kvp=>kvp.Key.SqDistanceToPoint(kvp.Value))/correspondance_dictionary.Count);
            Console.WriteLine("Residuals: "+residual);
            var rotation = this.calculateRotation(correspondance_dictionary);
            return new Tuple<double, RealMatrix>(residual, rotation);
        }

        /// <summary>
        /// Same fit as a singular value decomposition of P·Q taken to U·Vᵀ, but here P comes from
        /// the reference points (keys) and Q from their matches (values), the reverse of the
        /// pairing used in IterativeClosestPoint.
        /// </summary>
        RealMatrix calculateRotation(IDictionary<T, T> correspondance_dictionary)
        {
            var p_values = EnumberableExtensions.To2DArray(correspondance_dictionary.Keys.SelectMany(rc=> new double[]{rc.X,rc.Y,rc.Z}), 3);
            var P = new RealMatrix(ref p_values).Transpose;
            var q_values = EnumberableExtensions.To2DArray(correspondance_dictionary.Values.SelectMany(rc => new double[] { rc.X, rc.Y, rc.Z }), 3);
            var Q = new RealMatrix(ref q_values);

            var final = P*Q;
            var svd = final.GetSingularValueDecomposition();

            RealMatrix result = svd.LeftSingularVectors * svd.RightSingularVectors.Transpose;
            return result;
        }

        /// <summary>
        /// Points are ranked by the summed Radius of their neighbours within
        /// ScaleForDetailNumber·16. The square root and the constant divisor are both increasing,
        /// so they leave the order as the plain sum would give it, with the lowest sums first.
        /// </summary>
        private IEnumerable<T> sampleCloudAndReflect(I3DPointSet<T> cloud, double fraction)
        {
            Func<double, double> kabsch_range_func = (r) => Math.Pow(r, 0.5) / 20.238576;
            var current_matching_tree = cloud.SpatiallyPartionAtScale(OCTREE_SCALE);

            var orderedByRadius = cloud.AsParallel().OrderBy(rc => kabsch_range_func(current_matching_tree.NeighboursWithinD(rc.AsI3DCoordinate(), current_matching_tree.ScaleForDetailNumber * Math.Pow(2, 4)).Select(neighbour => neighbour.Radius).Sum()));
            //take the tightest fraction of the scan and reflect it through the origin so rotation is uncovered.
            var sample = orderedByRadius.Take((int)(cloud.Count * fraction)).AsI3DPointSet();

            // The result holds the sample plus its reflection, up to twice the kept count, for
            // example 1000 points for 500 kept.
            return sample.Union(sample.RotateBy(this._inverse));
        }
    }
}
