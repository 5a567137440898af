/*
 * Writes a two-image Nona script for a forward and a rearward image, runs Nona on it, and removes
 * the script afterwards. Both public wrappers take the selection areas, full or cropped, from the
 * camera parameters and pass them to the main overload. That overload writes one header line, one
 * image line per lens in forward-then-rearward order, and a merge line. The same
 * StitchingParameters drive the header, the GPU and intermediate-image command-line switches, and
 * the merge mode, while the ref counter records scripts left on disk.
 */
using System;
using System.Dynamic;
using System.IO;
using System.Runtime.InteropServices;
using GarviTor.ImageProcessing.Camera;
using GarviTor.ImageProcessing.Stitching;

namespace GarviTor.Nona
{
    public static class NonaStitch
    {
        public static bool StitchImages(StitchingParameters processingParameters, 
            ForwardRearCameraParameters cameraParameters, string forwardLensFile, string rearLensFile, string outputFile, Action<string> reporter, 
            ref int scriptsThatCouldntBeDeleted, out string errorMessage)
        {
            // Uses each lens's full selection area for the S values in the script.
            return StitchImages(processingParameters, cameraParameters.ForwardLensArea, cameraParameters.RearwardLensArea, cameraParameters, forwardLensFile, rearLensFile, outputFile, reporter, ref scriptsThatCouldntBeDeleted, out errorMessage);
        }

        public static bool StitchCroppedImages(StitchingParameters processingParameters,
            ForwardRearCameraParameters cameraParameters, string forwardLensFile, string rearLensFile, string outputFile, Action<string> reporter,
            ref int scriptsThatCouldntBeDeleted, out string errorMessage)
        {
            // Same as StitchImages, but the S values come from each lens area's CroppedArea.
            return StitchImages(processingParameters, cameraParameters.ForwardLensArea.CroppedArea, cameraParameters.RearwardLensArea.CroppedArea, cameraParameters, forwardLensFile, rearLensFile, outputFile, reporter, ref scriptsThatCouldntBeDeleted, out errorMessage);
        }

        /// <summary>
        /// Does the work for both wrappers. It writes the script into the output's folder under a
        /// GUID name, so runs sharing a folder don't collide, then runs Nona and deletes the
        /// script. It returns false with errorMessage set if writing the script or running Nona
        /// fails; in either case the script is not deleted and the counter is unchanged.
        /// </summary>
        public static bool StitchImages(StitchingParameters processingParameters, SelectionArea forwardLensSelectionArea, SelectionArea rearLensSelectionArea,
            ForwardRearCameraParameters cameraParameters, string forwardLensFile, string rearLensFile, string outputFile, Action<string> reporter,
            ref int scriptsThatCouldntBeDeleted, out string errorMessage)
        {
            // Create script to use with Nona
            string processingScriptPath = Path.Combine(Path.GetDirectoryName(outputFile),
                string.Format("Stitch_Script_{0}.txt", Guid.NewGuid()));

            try
            {
                // Lines are written header first, then forward, then rearward; k0 and k1 in the
                // header refer to the first and second image line, so reordering them would swap
                // the correction reference. Example: width 4000, height 2000, output x.jpg,
                // Exposure 0.5 and Forward correction give the header "p w4000 h2000 v360 nJPEG
                // E-0.5 k0", with the exposure written negated. Each image line ends with its file
                // name in quotes.
                using (StreamWriter processingScript = new StreamWriter(processingScriptPath))
                {
                    // Add top header line
                    processingScript.WriteLine(
                        string.Format("p w{0} h{1} v360 n{2}", processingParameters.OutputWidth, processingParameters.OutputHeight,
                            NonaCommon.ScriptOutputFileTypeString(outputFile))
                        + string.Format(" E{0}{1}",
                            -processingParameters.Exposure,
                            GetCorrectionReferenceImageString(processingParameters)
                            ));

                    // Forward image - o prefix suggests output parameters
                    processingScript.WriteLine(
                        string.Format("o f{0} v{1} y{2} p{3} r{4} ",
                            (int)cameraParameters.ForwardLens.LensType, cameraParameters.ForwardLens.FOV, cameraParameters.ForwardLens.Yaw, cameraParameters.ForwardLens.Pitch, cameraParameters.ForwardLens.Roll)
                        + string.Format("d{0} e{1} ",
                            cameraParameters.ForwardLens.HorizontalOffset, cameraParameters.ForwardLens.VerticalOffset)
                        + string.Format("a{0} b{1} c{2} ",
                            cameraParameters.ForwardLens.CoeffA, cameraParameters.ForwardLens.CoeffB, cameraParameters.ForwardLens.CoeffC)
                        + string.Format("Eev{0} ", cameraParameters.ForwardLens.Exposure)
                        + string.Format("S{0},{1},{2},{3} ", forwardLensSelectionArea.Left, forwardLensSelectionArea.Right,
                            forwardLensSelectionArea.Top, forwardLensSelectionArea.Bottom)
                        + "n\"" + forwardLensFile + "\"");

                    // Rearward image
                    processingScript.WriteLine(
                        string.Format("o f{0} v{1} y{2} p{3} r{4} ",
                            (int)cameraParameters.RearwardLens.LensType, cameraParameters.RearwardLens.FOV, cameraParameters.RearwardLens.Yaw, cameraParameters.RearwardLens.Pitch, cameraParameters.RearwardLens.Roll)
                        + string.Format("d{0} e{1} ",
                            cameraParameters.RearwardLens.HorizontalOffset, cameraParameters.RearwardLens.VerticalOffset)
                        + string.Format("a{0} b{1} c{2} ",
                            cameraParameters.RearwardLens.CoeffA, cameraParameters.RearwardLens.CoeffB, cameraParameters.RearwardLens.CoeffC)
                        + string.Format("Eev{0} ", cameraParameters.RearwardLens.Exposure)
                        + string.Format("S{0},{1},{2},{3} ", rearLensSelectionArea.Left, rearLensSelectionArea.Right,
                            rearLensSelectionArea.Top, rearLensSelectionArea.Bottom)
                        + "n\"" + rearLensFile + "\"");

                    // Merge algorithm - this is a hugin ->  nona specific parameter. It defines whether to use the enblend or the default nona merge processing.
                    // 0 (hdrmerge), 1 (mergeave) or 2 (mergemax); but the others aren't that relevant for us beyond the fact they don't use blending
                    processingScript.WriteLine(string.Format("m i{0}", (int) processingParameters.BlendMethod));
                }
            }
            catch (Exception e)
            {
                // Any exception from creating or writing the script ends here, before Nona runs.
                errorMessage = "Error writing processing script: " + e.Message;
                return false;
            }

            // Each helper string carries its own trailing space so the switches stay separate;
            // with GPU and Enblend selected the arguments read --gpu --seam=blend
            // --save-intermediate-images -o "out" "script".
            string procesingCommandArguments = GetGPUString(processingParameters) +
                                               "--seam=blend " + GetSaveIntermediateImagesString(processingParameters) +
                                               "-o \"" + outputFile + "\" \"" + processingScriptPath + "\"";

            // On success errorMessage comes from RunNona, which sets it to an empty string.
            if (!RunNona.Run(procesingCommandArguments, reporter, out errorMessage)) return false;

            try
            {
                File.Delete(processingScriptPath);
            }
            catch
            {
                // A failed delete doesn't fail the stitch; the leftover script is only counted so
                // the caller can report it.
                scriptsThatCouldntBeDeleted++;
            }

            return true;
        }

        private static string GetGPUString(StitchingParameters stitchingParameters)
        {
            return stitchingParameters.UseGpu ? "--gpu " : "";
        }

        /// <summary>
        /// Values outside the listed cases fall to the default and, like None, add nothing to the
        /// header.
        /// </summary>
        private static string GetCorrectionReferenceImageString(StitchingParameters stitchingParameters)
        {
            // Forward oriented cameras
            // 0 k0 use first input image as a reference, like Hugin and enblend do
            // 1 k1 use second input image as a reference
            switch (stitchingParameters.CorrectionReferenceImage)
            {
                case StitchingParameters.CorrectionType.None:
                    return "";
                case StitchingParameters.CorrectionType.Forward:
                    return " k0";
                case StitchingParameters.CorrectionType.Rearward:
                    return " k1";
                default:
                    return "";
            }
        }

        /// <summary>
        /// Only Enblend adds the intermediate-images switch; Nona and any other value leave it out.
        /// </summary>
        private static string GetSaveIntermediateImagesString(StitchingParameters stitchingParameters)
        {
            switch (stitchingParameters.SelectedBlending)
            {
                case StitchingParameters.BlendingType.Nona:
                    return "";
                case StitchingParameters.BlendingType.Enblend:
                    return "--save-intermediate-images ";
                default:
                    return "";
            }
        }
    }
}
