namespace PointsLib.ScanToScan
{
    using System;
    using PointsLib.PointCloudManipulation;
    using PointsLib.Utility;
    using PointsLib.Monitoring;

    /// <summary>
    /// A static collection of methodologies for converting a string to the relevant ScanToScan object
    /// </summary>
    public static class ScanToScanMethodologies
    {
        /// <summary>
        /// Creates a scan to scan methodology from the string given
        /// </summary>
        /// <param name="s">The string to base the methodoloogy on</param>
        /// <returns>The created methodology</returns>
        public static IScanToScanAlignmentMethodology<IMonitorable> CreateFromString(string s)
        {
            // Saved names are resolved only against types in this assembly.
            System.Reflection.Assembly assembly = typeof(ScanToScanMethodologies).Assembly;

            // Older saved names, nested inside S2SMethodologies, are mapped to the current type
            // names; the old spin image name now loads simple ICP.
            if (s.Contains("ScanToScan.S2SMethodologies+NoAlignmentScan2ScanMethodology"))
            {
                s = "PointsLib.ScanToScan.NoAlignmentScan2ScanMethodology";
            }
            else if (s.Contains("ScanToScan.S2SMethodologies+RigidSpinImageScan2ScanMethodology"))
            {
                s = "PointsLib.ScanToScan.SimpleICPScan2ScanMethodology";
            }

            // An unknown name gives a null type and the activation then throws, and the type needs
            // a public parameterless constructor.
            return (IScanToScanAlignmentMethodology<IMonitorable>)Activator.CreateInstance(assembly.GetType(s));
        }
    }
}
