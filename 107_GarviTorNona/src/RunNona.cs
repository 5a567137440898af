/*
 * Runs the Nona binary with the given arguments after confirming its files are present, returning
 * false with a message if either step fails.
 */
using System;
using GarviTor.General.ProcessHandling;

namespace GarviTor.Nona
{
    public static class RunNona
    {
        public static bool Run(string arguments, Action<string> reporter, out string errorMessage)
        {
            errorMessage = "";

            string nonaBinaryToUse;
            if (!NonaInfo.ResourcesFound(out nonaBinaryToUse))
            {
                errorMessage = "Could not locate all required Nona files.";
                return false;
            }

            int exitCode;
            // The binary is either the full Windows path or the bare Unix name, and a failed run
            // reports the exit code it produced.
            if (!RunProcess.CreateAndRunProcess(nonaBinaryToUse, arguments , reporter, out exitCode))
            {
                errorMessage = string.Format("Nona failed with code {0}.", exitCode);
                return false;
            }

            return true;
        }
    }
}
