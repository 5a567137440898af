/*
 * Runs ImageMagick with a prepared argument string after confirming the executable exists. Either
 * failure is turned into false plus a message.
 */
using GarviTor.General.ProcessHandling;

namespace GarviTor.ImageMagick
{
    public static class RunImageMagick
    {
        public static bool Run(string arguments, out string errorMessage)
        {
            return Run(arguments, null, out errorMessage);
        }

        public static bool Run(string arguments, System.Action<string> reporter,  out string errorMessage)
        {
            string binaryToCall;
            if( !ImageMagickInfo.ResourcesFound(out binaryToCall, out errorMessage) )
                return false;

            // A failed run puts the exit code into errorMessage. On success, errorMessage stays as
            // the empty string set by ResourcesFound.
            if (!RunProcess.CreateAndRunProcess(binaryToCall, arguments, reporter, out int _exitCode))
            {
                errorMessage = $"ImageMagick failed with code {_exitCode}.";
                return false;
            }

            return true;
        }
    }
}
