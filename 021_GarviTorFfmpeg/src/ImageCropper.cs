/*
 * Crops a rectangle out of a JPEG into a new file with ffmpeg's crop filter, reporting any failure
 * through errorMessage. It locates ffmpeg, removes any earlier output file and then runs a single
 * ffmpeg call.
 */
using System.Drawing;
using System.IO;
using GarviTor.General.ProcessHandling;

namespace GarviTor.Ffmpeg
{
    public static class ImageCropper
    {
        public static bool CropImage(string jpegFileIn, Rectangle cropArea, string jpegFileOut,
                                     out string errorMessage)
        {
            errorMessage = "";

            string exe;
            if (!FfmpegInfo.CheckForResources(out exe))
            {
                errorMessage = "Could not locate required FFMPEG resources.";
                return false;
            }

            try
            {
                // Removing the old output first means a failed run cannot leave an earlier crop in
                // place that looks like a result.
                File.Delete(jpegFileOut);
            }
            catch
            {
                errorMessage = "Could not remove existing cropped image file.";
                return false;
            }

            // For example Rectangle(10, 20, 300, 200) gives crop=w=300:h=200:x=10:y=20. exact=1
            // asks ffmpeg to keep these exact values rather than round them for chroma
            // subsampling, and -y allows overwriting.
            string args = string.Format("-y -i \"{0}\" -filter crop=w={1}:h={2}:x={3}:y={4}:exact=1 \"{5}\"",
                                        jpegFileIn,
                                        cropArea.Width,
                                        cropArea.Height,
                                        cropArea.X,
                                        cropArea.Y,
                                        jpegFileOut);

            int exitCode;
            // This overload takes no output handlers, so ffmpeg's own messages are not captured.
            if (!RunProcess.CreateAndRunProcess(exe, args, out exitCode))
            {
                if (exitCode != 0)
                {
                    errorMessage = string.Format("Error trying to crop the image file (exit code = {0}).",
                                                 exitCode);
                }
                else
                {
                    errorMessage = "Failed to crop the image file.";
                }
                return false;
            }

            return true;
        }
    }
}
