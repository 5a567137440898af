/*
 * Estimates a coarse alignment of two equally sized, ordered point sets. The XY heading from each
 * set's first point to each of its later points is compared, and the mean difference becomes a
 * rotation about the Z axis. A translation is then measured from the rotated reference to the
 * comparison, and both are attached to the reference points.
 */
using System;
using System.Linq;
using MathsLib;
using PointsLib.Monitoring;
using PointsLib.PointCloudManipulation;

namespace PointsLib.ScanToScan
{
    public class XYPlaneAlignmentBasedOnAngularDifferences : IScanToScanAlignmentMethodology<IMonitorable>
    {
        public XYPlaneAlignmentBasedOnAngularDifferences()
        { }

        public string DescriptionString
        {
            get
            {
                return "Align ordered points along the XY plane using angles";
            }
        }

        public I3DCalibratedPointSet<IMonitorable> AlignPointsWithReference(I3DPointSet<IMonitorable> orderedComparison, I3DPointSet<IMonitorable> orderedReference)
        {
            if (orderedReference == null)
            {
                throw new ArgumentNullException("orderedReference");
            }
            else if (!orderedReference.Any())
            {
                throw new ArgumentException("orderedReference", Localisation.locals.SET_EMPTY);
            }

            if (orderedComparison == null)
            {
                throw new ArgumentNullException("orderedComparison");
            }
            else if (!orderedComparison.Any())
            {
                throw new ArgumentException("orderedComparison", Localisation.locals.SET_EMPTY);
            }

            // Points are paired by position, so the counts must match; with one point each there
            // are no angles to compare, and Average throws on the empty sequence.
            if (orderedReference.Count() != orderedComparison.Count())
            {
                throw new ArgumentException("orderedReference, orderedComparison", "The array sizes must match");
            }

            // The first point of each set is the pivot for every angle, and the two angle
            // sequences are paired index by index, giving reference minus comparison differences.
            var comparison_xy_angles = orderedComparison.Skip(1).AnglesXYToAllPoints(orderedComparison.First());
            var xy_angle_difference = orderedReference.Skip(1).AnglesXYToAllPoints(orderedReference.First()).Zip(comparison_xy_angles, (x, y) => (x - y));
            var angle_count_non_negative = xy_angle_difference.Count(x => x >= 0);

            // Check for angles cycling around 0
            if (angle_count_non_negative > 0 && angle_count_non_negative < xy_angle_difference.Count())
            {
                // Mixed signs may mean the differences straddle the wrap at ±π. Example: 3.1 and
                // -3.1 give 3.18 against 3.1, a gap of 0.08 under π/6, so -3.1 becomes 3.18 and
                // the mean is about 3.14 rather than 0.
                double angle_negative = xy_angle_difference.Where(x => x < 0).FirstOrDefault() + (Math.PI * 2);
                double angle_non_negative = xy_angle_difference.Where(x => x >= 0).FirstOrDefault();

                if (Math.Abs(angle_negative - angle_non_negative) < (Math.PI / 6))
                {
                    xy_angle_difference = xy_angle_difference.Select(x => x < 0 ? x + (Math.PI * 2) : x);
                }
            }

            Angle angle_difference = xy_angle_difference.Average();

            RealMatrix coarseRotationMatrix = RotationRealMatrix.ArbitraryAxisRotationMatrix(angle_difference, new Vector3d(0, 0, 1));
            // Measuring the translation after rotation leaves it only the offset that the Z
            // rotation did not remove.
            Vector3d coarse_translation = orderedReference.Select(x => x.RotateBy(coarseRotationMatrix)).GetTranslationTo(orderedComparison);
            return new CalibatedPointSet3D<IMonitorable>(orderedReference.AsI3DPointSet()) { RotationMatrix = coarseRotationMatrix, Translation = coarse_translation };
        }

        /// <summary>
        /// Returns a string which is the serial descpriton of the methodology
        /// </summary>
        /// <returns>The desciption of the methodology</returns>
        public string SerialiseToString()
        {
            return GetType().ToString();
        }
    }
}
