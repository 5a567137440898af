/*
 * Projects one lens image through Nona using a one-image script built from that lens's
 * calibration. Project clears any existing output, writes a GUID-named script beside the output,
 * runs Nona, then deletes the script. ProjectCroppedImages does the same with the selection area's
 * CroppedArea. Each failure sets errorMessage and returns false.
 */
using System;
using System.IO;
using GarviTor.ImageProcessing.Camera;

namespace GarviTor.Nona.Projecting
{
    public static class NonaProject
    {
        public static bool ProjectCroppedImages(LensCalibrationParameters lensCalibrationParameters, SelectionArea lensSelectionArea, double exposure,
            string inputFile, string outputFile, Action<string> reporter, ref int scriptsThatCouldntBeDeleted, out string errorMessage)
        {
            return Project(lensCalibrationParameters, lensSelectionArea.CroppedArea, exposure, inputFile, outputFile, reporter, ref scriptsThatCouldntBeDeleted, out errorMessage);
        }

        public static bool Project(LensCalibrationParameters lensCalibrationParameters, SelectionArea lensSelectionArea, double exposure,
            string inputFile, string outputFile, Action<string> reporter, ref int scriptsThatCouldntBeDeleted, out string errorMessage)
        {
            // An existing output is deleted before anything else; if that fails, the method stops
            // without writing a script.
            if (File.Exists(outputFile))
            {
                try
                {
                    File.Delete(outputFile);
                }
                catch (Exception e)
                {
                    errorMessage = "Error trying to delete existing output file: " + e.Message;
                    return false;
                }
            }

            // Create script to use with Nona
            string processingScriptPath = Path.Combine(Path.GetDirectoryName(outputFile),
                string.Format("Project_Script_{0}.txt", Guid.NewGuid()));

            try
            {
                // The header reuses the lens FOV for the output and writes the exposure negated,
                // so an exposure of 1 gives E-1. The image line carries the same lens values as a
                // stitching line but writes no y value.
                using (StreamWriter processingScript = new StreamWriter(processingScriptPath))
                {
                    // Add top header line
                    processingScript.WriteLine(
                        string.Format("p f2 v{0} n{1}", lensCalibrationParameters.FOV,NonaCommon.ScriptOutputFileTypeString(outputFile)) + string.Format(" E{0}",
                            -exposure));

                    processingScript.WriteLine(
                        string.Format("o f{0} v{1} p{2} r{3} ",
                            (int)lensCalibrationParameters.LensType, lensCalibrationParameters.FOV,
                            lensCalibrationParameters.Pitch, lensCalibrationParameters.Roll)
                        + string.Format("d{0} e{1} ",
                            lensCalibrationParameters.HorizontalOffset, lensCalibrationParameters.VerticalOffset)
                        + string.Format("a{0} b{1} c{2} ",
                            lensCalibrationParameters.CoeffA, lensCalibrationParameters.CoeffB, lensCalibrationParameters.CoeffC)
                        + string.Format("Eev{0} ", lensCalibrationParameters.Exposure)
                        + string.Format("S{0},{1},{2},{3} ", lensSelectionArea.Left, lensSelectionArea.Right, lensSelectionArea.Top, lensSelectionArea.Bottom)
                        + "n\"" + inputFile + "\"");
                }
            }
            catch (Exception e)
            {
                errorMessage = "Error writing processing script: " + e.Message;
                return false;
            }

            // Only the output and script paths are passed; no GPU or seam switches are used here,
            // unlike stitching.
            if (!RunNona.Run("-o \"" + outputFile + "\" \"" + processingScriptPath + "\"", reporter, out errorMessage)) return false;

            // When Nona fails, the method has already returned, so the script stays on disk and is
            // not counted.
            try
            {
                File.Delete(processingScriptPath);
            }
            catch
            {
                // A deletion failure only bumps the counter; the projection still counts as done.
                scriptsThatCouldntBeDeleted++;
            }

            return true;
        }
    }
}
