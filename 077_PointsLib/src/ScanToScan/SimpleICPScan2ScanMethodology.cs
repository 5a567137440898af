namespace PointsLib.ScanToScan
{
    using System;
    using PointsLib.PointCloudManipulation;
    using PointsLib.Utility;
    using PointsLib.Monitoring;
    using pointmatcher.net;
    using MathsLib;
    using System.Linq;
    using PointsLib.Maths;
    using PointsLib.Localisation;

    /// <summary>
    /// A crude and simple alignment methodology that makes use of the pointmatcher library 
    /// </summary>
    public class SimpleICPScan2ScanMethodology : IScanToScanAlignmentMethodology<IMonitorable>
    {
        /// <summary>
        /// Initializes a new instance of the SimpleICPScan2ScanMethodology class
        /// </summary>
        public SimpleICPScan2ScanMethodology()
        { }

        /// <summary>
        /// Gets the setting that appears on the setting dropdown LocationMenuItem
        /// </summary>
        public string SettingsDropdownString
        {
            get { return "Yes"; }
        }

        /// <summary>
        /// Gets/Sets the description of the methodology for use in dialog boxes
        /// </summary>
        public string DescriptionString
        {
            get { return UIStrings.UNOPTIMISED_REGISTRATION; }
        }

        /// <summary>
        /// Align the given comparison points with the given reference points
        /// </summary>
        /// <param name="comparison">Tehe points to be aligned</param>
        /// <param name="reference">The points to align with</param>
        /// <returns>The aligned points</returns>
        public I3DCalibratedPointSet<IMonitorable> AlignPointsWithReference(I3DPointSet<IMonitorable> comparison, I3DPointSet<IMonitorable> reference)
        {
            if (comparison == null)
            {
                throw new ArgumentNullException("comparison");
            }
            else if (comparison.Any() == false)
            {
                throw new ArgumentException("comparison", locals.SET_EMPTY);
            }
            if (reference == null)
            {
                throw new ArgumentNullException("reference");
            }
            else if (reference.Any() == false)
            {
                throw new ArgumentException("reference", locals.SET_EMPTY);
            }
            // Points are copied into pointmatcher data points, keeping only X, Y and Z.
            DataPoints comparison_pts = new DataPoints(comparison.Select(x => new DataPoint(x.X, x.Y, x.Z)).ToArray());   // Pointloud
            DataPoints reference_pts = new DataPoints(reference.Select(x => new DataPoint(x.X, x.Y, x.Z)).ToArray());     // Reference
            EuclideanTransform guess = new EuclideanTransform();                                                            // Inital guess    

            // The reading cloud keeps a random 10% of its points and the reference is sampled with
            // surface normals, while 50% trimming discards the furthest matches as outliers; the
            // initial guess is the identity.
            EuclideanTransform T = new ICP { ReadingDataPointsFilters = new RandomSamplingDataPointsFilter(0.1f), ReferenceDataPointsFilters = new SamplingSurfaceNormalDataPointsFilter(SamplingMethod.RANDOM_SAMPLING, 0.2f, 7, float.PositiveInfinity), OutlierFilter = new TrimmedDistOutlierFilter(0.5f) }.Compute(reference_pts, comparison_pts, guess);
            System.Numerics.Quaternion q = T.rotation;
            // System.Numerics stores the quaternion as X, Y, Z, W, so the components are reordered
            // into the W first form MathsLib takes.
            var rotation = new MathsLib.Quaternion(q.W, q.X, q.Y, q.Z);
            var translation = new Vector3d(T.translation.X, T.translation.Y, T.translation.Z);
            
            var trans_mat = new RigidTransform(rotation, translation).ToMatrix();

            // As in the other methods, the transform is attached to the reference points and the
            // reference points are what is returned.
            var Output = new CalibatedPointSet3D<IMonitorable>(reference.AsI3DPointSet())
                { TransformationMatrix = trans_mat };           

            return Output;
        }

        /// <summary>
        /// Returns a string which is the serial descpriton of the methodology
        /// </summary>
        /// <returns>The desciption of the methodology</returns>
        public string SerialiseToString()
        {
            return this.GetType().ToString();
        }
    }
}
