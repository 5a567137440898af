using PointsLib.Monitoring;
using PointsLib.PointCloudManipulation;
using MathsLib;
using LocalisationLib;

namespace PointsLib.ScanToScan
{
    /// <summary>
    /// A trivial S2SMethodology which returns the scan as already being in place.
    /// </summary>
    public class NoAlignmentScan2ScanMethodology : IScanToScanAlignmentMethodology<IMonitorable>
    {
        public NoAlignmentScan2ScanMethodology()
        {}

        public string SettingsDropdownString
        {
            get { return "No"; }
        }

        public string DescriptionString
        {
            get { return Scan2ScanAligment.NONE; }
        }

        /// <summary>
        /// The comparison is ignored and neither argument is checked; the reference is returned
        /// with an identity transform, so a null reference fails when its points are wrapped.
        /// </summary>
        public I3DCalibratedPointSet<IMonitorable> AlignPointsWithReference(I3DPointSet<IMonitorable> comparison, I3DPointSet<IMonitorable> reference)
        {
            var aligned_points = new CalibatedPointSet3D<IMonitorable>(reference.AsI3DPointSet())
                { TransformationMatrix = RealMatrix.CreateIdentity(4) };
            return aligned_points;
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
