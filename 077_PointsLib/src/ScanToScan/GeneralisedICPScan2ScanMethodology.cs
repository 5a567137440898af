namespace PointsLib.ScanToScan
{
    using System;

    using PointsLib.PointCloudManipulation;
    using PointsLib.Utility;
    using PointsLib.Monitoring;
    using GarviTor.Spatial.ICP;
    using GarviTor.Tools.ICPRegistration.Common.Registration;
    using UtilitiesLib.Logs;
    using UtilitiesLib.Extensions;
    using PointsLib.Localisation;
    using System.Linq;

    /// <summary>
    /// A scan to scan alignment method using generalised ICP
    /// </summary>
    public class GeneralisedICPScan2ScanMethodology : IScanToScanAlignmentMethodology<IMonitorable>
    {
        /// <summary>
        /// String identifying the class for logging purposes
        /// </summary>
        private const string s_LogSource = "GeneralisedICPScan2ScanMethodology";

        /// <summary>
        /// Gets or sets the maximum number of iterations the registration is allowed to run for
        /// </summary>
        public int? MaxIterations { get; set; }
        
        /// <summary>
        /// Gets or sets the maximum separation of points used to find overlapping areas
        /// </summary>
        public double? MaxSeparation { get; set; }

        /// <summary>
        /// Gets or sets the maximum downsampling index of the reference
        /// </summary>
        public double? Downsampling { get; set; }

        /// <summary>
        /// Gets or sets whether the Downsampling is a percentage or a point count
        /// </summary>
        public bool IsDownsamplingByPercentage { get; set; }

        /// <summary>
        /// Initialize a new instance of the <see cref="GeneralisedICPScan2ScanMethodology"/> class
        /// </summary>
        public GeneralisedICPScan2ScanMethodology()
        { }
        
        /// <summary>
        /// Gets or sets the percentage of points that is used to find the overlap with
        /// </summary>
        public double? FinalOverlapPercentage { get; set; }

        /// <summary>
        /// The voxel size used to find the final overlap
        /// </summary>
        private readonly double m_VoxelSize = 1;

        /// <summary>
        /// The number or points required in a super voxel at the final registration voxel size 
        /// </summary>
        private readonly uint m_PopulatedThreshold = 50;

        /// <summary>
        /// Gets the description of the methodology for use in user dialog boxes
        /// </summary>
        public string DescriptionString
        {
            get { return UIStrings.OPTIMISED_REGISTRATION; }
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
            else if (!comparison.Any())
            {
                throw new ArgumentException("comparison", locals.SET_EMPTY);
            }

            if (reference == null)
            {
                throw new ArgumentNullException("reference");
            }
            else if (!reference.Any())
            {
                throw new ArgumentException("reference", locals.SET_EMPTY);
            }

            int? reference_downsampling = null;
            int? comparison_downsampling = null;

            // Downsampling is applied only when it is set and positive; null, zero or negative
            // leaves both clouds at full size.
            if (this.Downsampling != null && this.Downsampling > 0)
            {
                if (this.IsDownsamplingByPercentage)
                {
                    // A percentage of 100 or more would keep every point, so no downsampling count
                    // is set in that case.
                    if (this.Downsampling < 100)
                    {
                        reference_downsampling = reference.PercentageCountFloored((double)this.Downsampling);
                        comparison_downsampling = comparison.PercentageCountFloored((double)this.Downsampling);
                    }
                }
                else
                {
                    // As a point count, each cloud is limited only when it holds more points than
                    // requested, so a small cloud is never padded or cut.
                    if (this.Downsampling < reference.Count)
                    {
                        // The fractional part of the count is truncated by the cast, for example
                        // 1500.7 becomes 1500.
                        reference_downsampling = (int)this.Downsampling.Value;
                    }

                    if (this.Downsampling < comparison.Count)
                    {

                        comparison_downsampling = (int)this.Downsampling.Value;
                    }
                }
            }

            ICPOptions icp_algo = ICPOptions.CreateDefaultGeneralisedICP();

            // Options left null keep the defaults of the generalised ICP preset.
            if (this.MaxIterations != null)
            {
                icp_algo.MaxIterations = (int)this.MaxIterations;
            }
            if (this.MaxSeparation != null)
            {
                icp_algo.MaxCorrespondenceDistance = (double)this.MaxSeparation;
            }

            // Create the SLAM registration object
            Action<string> report_message = (string x) => { Logger.Log(x, s_LogSource, ApplicationLogType.Statistic); };
            // The final overlap is measured in points rather than voxels, with voxels of size 1
            // needing at least 50 points to count as occupied.
            ICPRegistration registration = new ICPRegistration(icp_algo, report_message)
                {
                    OccupiedVoxelThreshold = this.m_PopulatedThreshold,
                    FinalOverlapPercentageRepresentsVoxels = false,
                    FinalOverlapVoxelSize = this.m_VoxelSize
                };

            if (this.FinalOverlapPercentage != null)
            {
                registration.ComparisonFinalOverlapPercentage = (double)this.FinalOverlapPercentage;
            }
            
            if (reference_downsampling != null)
            {
                registration.ReferenceDownsamplingPointCount = reference_downsampling.Value;
            }

            if (comparison_downsampling != null)
            {
                registration.ComparisonDownsamplingPointCount = comparison_downsampling.Value;
            }

            double[] comp_xes = null;
            double[] comp_yes = null;
            double[] comp_zes = null;
            double[] reference_xes = null;
            double[] reference_yes = null;
            double[] reference_zes = null;
            // The registration works on separate coordinate arrays, so both clouds are split into
            // X, Y and Z arrays here, reference first.
            PointCloudMethods.CloudsToArrays(reference, comparison, ref reference_xes, ref reference_yes, ref reference_zes, ref comp_xes, ref comp_yes, ref comp_zes);

            // Run the registration and store the outputs
            string message;
            // A failed registration is logged and turned into a RegistrationException, so callers
            // never receive a partial transform.
            if (!registration.Register(ref reference_xes, ref reference_yes, ref reference_zes, ref comp_xes, ref comp_yes, ref comp_zes, out message))
            {
                Logger.Log(message, s_LogSource, ApplicationLogType.Error);
                throw new RegistrationException(message);
            }

            // The pseudoinverse of the registration matrix is stored on the reference points, so
            // the result expresses the reference in the comparison frame rather than the other way
            // round.
            var aligned_points = new CalibatedPointSet3D<IMonitorable>(reference.AsI3DPointSet())
                {
                    TransformationMatrix = registration.TransformationMatrix.ToTransformationMatrix().Pseudoinverse()
                };
            return aligned_points;
        }

        /// <summary>
        /// Returns a string which is the serial descpriton of the methodology
        /// </summary>
        /// <returns>The desciption of the methodology</returns>
        public string SerialiseToString()
        {
            // The full type name is the saved form that ScanToScanMethodologies.CreateFromString
            // turns back into an instance.
            return this.GetType().ToString();
        }
    }
}
