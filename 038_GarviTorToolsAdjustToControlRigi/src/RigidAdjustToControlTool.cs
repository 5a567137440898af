using System.Reflection;
using GarviTor.Licensing.Utilities;
using GarviTor.General.ConsoleApplications;
using GarviTor.Tools.AdjustToControl.Common;
using GarviTor.Tools.AdjustToControl.ToolCommon;
namespace GarviTor.Tools.AdjustToControl.Rigid.Tool
{
    /// <summary>
    /// A C# Command Line interface wrapping a series of A2C functions, including rigid.
    /// </summary>
    public class RigidAdjustToControlTool : AdjustToControlToolBase
    {

        /// <summary>
        /// The constructor.
        /// </summary>
        public RigidAdjustToControlTool() : base(new RigidAdjustToControlToolInfo())
        {
            // Both the name and the version shown in help come from the running assembly's
            // metadata.
            m_CommandLineParser.Name = Assembly.GetExecutingAssembly().GetName().Name;
            m_CommandLineParser.Description = "Rigid Adjust To Control Version: " + ConsoleUtilites.TryGetInformationalVersion(Assembly.GetExecutingAssembly());

        }

        /// <summary>
        /// Main entry point into the executable.
        /// </summary>
        private static void Main(string[] args)
        {
            var tool = new RigidAdjustToControlTool();
            tool.RunCommandLine(args);
        }
        /// <summary>
        /// The scanner type and mount options are read once the shared options are, as the
        /// survey file depends on them.
        /// </summary>
        protected override bool ParseCommandLineArguments(string[] args)
        {
            if (!base.ParseCommandLineArguments(args))
            {
                return false;
            }
            CheckScannerTypeAndParseMountDetails();
            return true;
        }
        /// <summary>
        /// Runs before the survey file is processed; returning false with a message stops the run,
        /// so a missing rigid resource is reported before any work is done.
        /// </summary>
        protected override bool PreprocessingCheck(out string errorMessage)
        {
            return m_Processor.CheckForRigidA2CResources(out errorMessage);
        }
        protected override bool PostSurveyFileProcessing(out string errorMessage)
        {
            // The adjustment's second result is discarded; only success and the error message
            // reach the base class.
            return m_Processor.RunRigidAdjustToControl(m_OutputFolder, out _, out errorMessage);
        }
    }
}
