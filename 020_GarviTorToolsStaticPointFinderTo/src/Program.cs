/*
 * Console entry point for the static point finder. Main builds the tool and passes the arguments
 * to the inherited RunCommandLine. The overridden ProcessData hands the base class's stored
 * settings to a StaticPointFinderProcessor and returns its outcome.
 */
using System.Reflection;
using GarviTor.Licensing.Utilities;
using GarviTor.Tools.AdjustToControl.Common;
using GarviTor.Tools.AdjustToControl.ToolCommon;
using GarviTor.General.ConsoleApplications;

namespace GarviTor.Tools.StaticPointFinder.Tool
{
    public class StaticPointFinderTool : StaticPointFinderToolBase
    {
        #region Constructors

        public StaticPointFinderTool() : base(new StaticPointFinderToolInfo())
        {
            m_CommandLineParser.Name = Assembly.GetExecutingAssembly().GetName().Name;
            // The informational version is read from the running executable's assembly, so the
            // description shows the version of the binary actually run.
            m_CommandLineParser.Description = $"Static Point Finder Version: {ConsoleUtilites.TryGetInformationalVersion(Assembly.GetExecutingAssembly())}";
        }
        #endregion

        #region Execution

        private static void Main(string[] args)
        {
            new StaticPointFinderTool().RunCommandLine(args);
        }

        /// <summary>
        /// Writes the stationary points of the trajectory as a static point file in the output
        /// folder.
        /// </summary>
        protected override bool ProcessData(out string errorMessage)
        {
            // The success flag and any error message come straight from the processor's Process
            // call, and WriteToStdOut is passed through unchanged.
            return new StaticPointFinderProcessor(m_ZebTrajectoryFileIn, m_OutputFolder, m_VelocityThreshold, m_MinimumStaticDurationS, m_RemoveDuplicates, m_DatasetName, WriteToStdOut).Process(out errorMessage);
        }
       
        #endregion
    }
}
