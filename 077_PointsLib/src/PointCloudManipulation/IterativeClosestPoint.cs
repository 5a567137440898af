/*
 * Estimates the rotation and translation that carry a moving point cloud onto a reference cloud by
 * iterative closest point. The constructor centres the whole reference cloud on its mean and
 * builds one spatial tree from it, and every nearest-point lookup uses that tree. Match works on
 * random samples. Each pass recentres the moving sample, pairs each of its points with the nearest
 * reference point, fits a rotation by singular value decomposition and applies it, adding the
 * result to the running rotation and translation fields. Passes repeat until the relative change
 * in residual is no longer above Threshold, and the totals are then attached to the full moving
 * cloud.
 */
using MathsLib;
using MathsLib.Stastistics.Distributions;
using PointsLib.DataStructures;
using System;
using System.Collections.Generic;
using System.Linq;

namespace PointsLib.PointCloudManipulation
{
    [PointsLibScanToScanAlignmentMethodologyAttribute("Iterative Closest Point")]
    public class IterativeClosestPoint<T> where T : IDeepCloneable3DCoordinate<T>
    {
        private const double OCTREE_SCALE = 0.025;
        /// <summary>
        /// Relative change in residual at or below which Match stops. With 0.001, a pass that
        /// improves the residual by 0.1% or less ends the loop after that pass.
        /// </summary>
        public double Threshold { get; set; }


        private readonly I3DPointSet<T> _reference_set;
        private readonly I3DPointSet<T> _moving_set;

        private ISpatialTree<T> _tree_of_translated_reference;

        /// <summary>
        /// Running rotation and translation. The constructor starts them at identity and zero, and
        /// Match updates them in place without resetting them, so a second Match call builds on the
        /// result of the first.
        /// </summary>
        private RealMatrix _tilt;
        private Vector3d _displacment;
        public RealMatrix RotationMatrix { get { return this._tilt; } }
        public Vector3d Translation { get { return this._displacment; } }

        public IterativeClosestPoint(I3DPointSet<T> reference_cloud, I3DPointSet<T> moving_cloud)
        {
            if (reference_cloud == null)
            {
                throw new ArgumentNullException(nameof(reference_cloud));
            }
            if (moving_cloud == null)
            {
                throw new ArgumentNullException(nameof(moving_cloud));
            }

            this._reference_set = reference_cloud;
            this._moving_set = moving_cloud;
            this.Threshold = 0.001;


            this._tilt = RealMatrix.CreateIdentity(3);
            this._displacment = new Vector3d(0,0,0);

            var mean_reference = this.meanPosition(this._reference_set);
            // The tree holds the reference cloud shifted by its full-cloud mean and is partitioned
            // at scale 0.1. Both the residual and the correspondences are found by lookups in this
            // one tree.
            this._tree_of_translated_reference = this._reference_set.TranslateBy(-1 * mean_reference).AsI3DPointSet().SpatiallyPartionAtScale(0.1);
        }

        public I3DCalibratedPointSet<T> Match()
        {
            // Only random samples of 20000 points from each cloud are aligned. The full moving
            // cloud is used only to build the output.
            var reference_sample = this._reference_set.RandomSample(20000).AsI3DPointSet();
            var moving_sample = this._moving_set.RandomSample(20000).AsI3DPointSet();
            var mean_both = this.meanPosition(reference_sample);

            // Both samples are shifted by the reference sample's mean, and the translation records
            // that same shift.
            reference_sample = reference_sample.TranslateBy(-1*mean_both).AsI3DPointSet();
            moving_sample = moving_sample.TranslateBy(-1*mean_both).AsI3DPointSet();
            this._displacment -= mean_both;

            var current_residual = this.computeNearestNeighbourResidual(moving_sample);

            Console.WriteLine(mean_both.ToString());
            Console.WriteLine("Residaul: "+current_residual);

            double new_residual;
            double quality;
            do
            {
                var mean_of_sample = this.meanPosition(moving_sample);

                moving_sample = moving_sample.TranslateBy(-1 * mean_of_sample).AsI3DPointSet();
                // Recentring the sample each pass moves it, so the same shift is accumulated into
                // the reported translation, which then turns with the sample.
                this._displacment -= mean_of_sample;
                Console.WriteLine(mean_of_sample.ToString());
                // Keyed by the moving point, each paired with its nearest reference point.
                var correspondence_dictionary = moving_sample.Select(rc => new { Original = rc, Match = this._tree_of_translated_reference.FindClosestPoint(rc) }).ToDictionary(kvp => kvp.Original, kvp => kvp.Match);
                var rot = this.calculateRotation(correspondence_dictionary);

                moving_sample = moving_sample.RotateBy(rot).AsI3DPointSet();
                // Each new rotation is multiplied on the left, so after passes R1 and then R2 the
                // total is R2·R1, which matches the order in which they were applied to the
                // sample.
                this._tilt = rot*this._tilt;
                this._displacment = rot*this._displacment;

                new_residual = this.computeNearestNeighbourResidual(moving_sample);
                // Relative improvement: a residual going from 10 to 9.995 gives 0.0005, which is
                // not above 0.001, so the loop ends. A current residual of zero gives NaN, and
                // because NaN > Threshold is false the loop also ends.
                quality = Math.Abs(current_residual-new_residual)/current_residual;
                Console.WriteLine("Residual: "+new_residual);
                Console.WriteLine("Criterion(target = "+this.Threshold+"): "+quality);
                current_residual = new_residual;
            } while (quality > this.Threshold);

            //join it back together
            var output = CalibratedPointSet.CreateCalibratedPointSet(this._moving_set);
            output.RotationMatrix = this.RotationMatrix;
            // The tree holds the reference shifted by its mean, so that mean is added back.
            output.Translation = this._displacment + this.meanPosition(this._reference_set);
            return output;
        }

        /// <summary>
        /// Builds P as 3×n from the matched reference points (values) and Q as n×3 from the moving
        /// points (keys), then returns U·Vᵀ from the decomposition P·Q = U·S·Vᵀ. The Keys and
        /// Values of one unchanged dictionary enumerate in the same order, which keeps row i of
        /// each matrix a matched pair.
        /// </summary>
        RealMatrix calculateRotation(IDictionary<T, T> correspondance_dictionary)
        {
            var p_values = EnumberableExtensions.To2DArray(correspondance_dictionary.Values.SelectMany(rc=> new double[]{rc.X,rc.Y,rc.Z}), 3);
            var P = new RealMatrix(ref p_values).Transpose;
            var q_values = EnumberableExtensions.To2DArray(correspondance_dictionary.Keys.SelectMany(rc => new double[] { rc.X, rc.Y, rc.Z }), 3);
            var Q = new RealMatrix(ref q_values);

            var final = P*Q;
            var svd = final.GetSingularValueDecomposition();

            RealMatrix result = svd.LeftSingularVectors * svd.RightSingularVectors.Transpose;
            return result;
        }


        /// <summary>
        /// Square root of the summed squared nearest-point distances, not a mean, so it grows with
        /// sample size: distances 3 and 4 give √(9+16) = 5.
        /// </summary>
        private double computeNearestNeighbourResidual(IEnumerable<T> moving_sub_set)
        {
            return Math.Sqrt(moving_sub_set.AsParallel().Sum(rc=> this._tree_of_translated_reference.FindClosestPoint(rc).SqDistanceToPoint(rc)));
        }

        private Vector3d meanPosition(I3DPointSet<T> set)
        {
            return new Vector3d(set.MeanX, set.MeanY, set.MeanZ);
        }
    }
}
