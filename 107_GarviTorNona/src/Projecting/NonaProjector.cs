/*
 * Implements the ImageProjector steps with Nona: preparing each lens image, projecting the pair
 * for stitching, and projecting one lens to rectangular. The constructors load or take forward and
 * rearward camera parameters and check that Nona is present. Problems are recorded in
 * InitialisationErrorMessage rather than thrown, and m_CameraParameters then stays null. The
 * overrides all read m_CameraParameters, m_ProcessingParameters and m_Reporter, and pass the
 * caller's ref counters through so leftover scripts and images are tallied.
 */
using System;
using GarviTor.ImageMagick;
using GarviTor.ImageProcessing.Camera;
using GarviTor.ImageProcessing.Projecting;
using GarviTor.ImageProcessing.Stitching;
using GarviTor.General.JsonUtilities;
using GarviTor.General.ProcessHandling;
using GarviTor.Vision.Calibration;

namespace GarviTor.Nona.Projecting
{
    public class NonaProjector : ImageProjector
    {
        /// <summary>
        /// Set only when initialisation succeeds; it holds the lens calibration and selection areas
        /// that every override reads.
        /// </summary>
        private ForwardRearCameraParameters m_CameraParameters;

        public NonaProjector(StitchingParameters processingParameters, string calibrationFilePath,
            double forwardLensExposure, double rearwardLensExposure, Action<string> reporter) : base(processingParameters, reporter)
        {
            string errorMessage;
            var calibrationFile = JsonFileIO<CameraCalibrationFile>.ReadFromFile(calibrationFilePath, "camera calibration", out errorMessage);

            // On a read failure the reader's own message becomes the initialisation error.
            if (calibrationFile == null)
            {
                InitialisationErrorMessage = errorMessage;
                return;
            }

            var cameraParameters = calibrationFile.LensParameters;
            if (cameraParameters == null)
            {
                InitialisationErrorMessage = "Could not read camera calibration values from file.";
                return;
            }

            // The exposures passed in replace those from the file; cameraParameters is the same
            // object, so Initialise receives the updated values.
            calibrationFile.LensParameters.ForwardLens.Exposure = forwardLensExposure;
            calibrationFile.LensParameters.RearwardLens.Exposure = rearwardLensExposure;

            Initialise(cameraParameters);
        }

        public NonaProjector(StitchingParameters processingParameters, ForwardRearCameraParameters cameraParameters,
            Action<string> reporter) : base(processingParameters, reporter)
        {
            Initialise(cameraParameters);
        }
        
        private void Initialise(ForwardRearCameraParameters cameraParameters)
        {
            // Checked once at construction; RunNona checks again before each run.
            if (!NonaInfo.ResourcesFound())
            {
                InitialisationErrorMessage = "Cannot locate required Nona resources to process.";
                return;
            }

            m_CameraParameters = cameraParameters;
        }
        
        #region Prebalance Processing

        protected override bool ForwardPreBalanceProcessing(string inputFilePath, string outputFolder, 
            ref int imageFilesThatCouldntBeDeleted, out bool fileToProcessCanBeDeleted, out string outputFilePath, out string errorMessage)
        {
            return PreBalanceProcessing(inputFilePath, m_CameraParameters.ForwardLensArea, outputFolder, ref imageFilesThatCouldntBeDeleted,
                out fileToProcessCanBeDeleted, out outputFilePath, out errorMessage);
        }

        protected override bool RearwardPreBalanceProcessing(string inputFilePath, string outputFolder, 
            ref int imageFilesThatCouldntBeDeleted, out bool fileToProcessCanBeDeleted, out string outputFilePath, out string errorMessage)
        {
            return PreBalanceProcessing(inputFilePath, m_CameraParameters.RearwardLensArea, outputFolder, ref imageFilesThatCouldntBeDeleted,
                out fileToProcessCanBeDeleted, out outputFilePath, out errorMessage);
        }

        private bool PreBalanceProcessing(string inputFilePath, SelectionArea lensArea, string outputFolder,
            ref int imageFilesThatCouldntBeDeleted, out bool fileToProcessCanBeDeleted, out string outputFilePath, out string errorMessage)
        {
            // Example: input in/a.jpg with output folder tmp gives tmp/Cropped_a.jpg.
            outputFilePath = System.IO.Path.Combine(outputFolder, "Cropped_" + System.IO.Path.GetFileName(inputFilePath));

            // The lens's full selection area is turned into a rectangle and handed to Crop.IMCrop
            // with the reporter; its result is both returned and passed to the cleanup helper.
            var result = Crop.IMCrop(inputFilePath, lensArea.ToRectangle(), outputFilePath, m_Reporter, out errorMessage);
            CleanUpAfterProcessing(false, "", outputFilePath, result, ref imageFilesThatCouldntBeDeleted);
            // Set to true whatever the crop result.
            fileToProcessCanBeDeleted = true;

            return result;
        }

        #endregion

        public override bool ProjectPreprocessedPairForStitching(string preprocessedForwardFilePath, string preprocessedRearwardFilePath,
            string outputFolder, int stitchedImageHeight, ref int scriptsThatCouldntBeDeleted, ref int imageFilesThatCouldntBeDeleted,
            out string projectedForwardFilePath, out string projectedRearwardFilePath, out string errorMessage)
        {
            // Nona's main output goes to a temporary name derived from the forward file name.
            var outpath = System.IO.Path.Combine(outputFolder, "tempStitch_" + System.IO.Path.GetFileName(preprocessedForwardFilePath));

            // Uses the cropped-area variant, so the S values come from each lens area's
            // CroppedArea rather than from the full area.
            var result = NonaStitch.StitchCroppedImages(m_ProcessingParameters, m_CameraParameters, preprocessedForwardFilePath, preprocessedRearwardFilePath,
                outpath, m_Reporter, ref scriptsThatCouldntBeDeleted, out errorMessage);

            // The combined result is deleted whether or not stitching succeeded; only the
            // per-image files are handed back.
            DeleteFileIfExists(outpath, ref imageFilesThatCouldntBeDeleted);

            // The per-image files are expected at outpath plus 0000.tif and 0001.tif, in the
            // script's forward-then-rearward order; for folder tmp and forward file a.jpg, the
            // forward one is tmp/tempStitch_a.jpg0000.tif.
            projectedForwardFilePath = outpath + "0000.tif";
            projectedRearwardFilePath = outpath + "0001.tif";

            // On failure any partial per-image files are removed and both out paths are set to
            // empty strings.
            if (!result)
            {
                DeleteFileIfExists(projectedForwardFilePath, ref imageFilesThatCouldntBeDeleted);
                DeleteFileIfExists(projectedRearwardFilePath, ref imageFilesThatCouldntBeDeleted);

                projectedForwardFilePath = "";
                projectedRearwardFilePath = "";
            }

            return result;
        }

        public override bool ProjectPreprocessedForwardToRectangular(string preprocessedForwardFilePath, string projectedForwardFilePath,
            ref int scriptsThatCouldntBeDeleted, ref int imageFilesThatCouldntBeDeleted, out string errorMessage)
        {
            return ProjectToRectangular(m_CameraParameters.ForwardLens, m_CameraParameters.ForwardLensArea, preprocessedForwardFilePath, projectedForwardFilePath,
                ref scriptsThatCouldntBeDeleted, ref imageFilesThatCouldntBeDeleted, out errorMessage);
        }

        public override bool ProjectPreprocessedRearwardToRectangular(string preprocessedRearwardFilePath, string projectedRearwardFilePath,
            ref int scriptsThatCouldntBeDeleted, ref int imageFilesThatCouldntBeDeleted, out string errorMessage)
        {
            return ProjectToRectangular(m_CameraParameters.RearwardLens, m_CameraParameters.RearwardLensArea, preprocessedRearwardFilePath, projectedRearwardFilePath,
                ref scriptsThatCouldntBeDeleted, ref imageFilesThatCouldntBeDeleted, out errorMessage);
        }

        private bool ProjectToRectangular(LensCalibrationParameters lensCalibrationParameters, SelectionArea lensSelectionArea,
            string inputFilePath, string projectedFilePath, ref int scriptsThatCouldntBeDeleted, ref int imageFilesThatCouldntBeDeleted,
            out string errorMessage)
        {
            // The header takes the processing-wide exposure, the lens's own Exposure field
            // supplies the Eev value, and the S values come from the lens area's CroppedArea.
            var result = NonaProject.ProjectCroppedImages(lensCalibrationParameters, lensSelectionArea, m_ProcessingParameters.Exposure, 
                inputFilePath, projectedFilePath, m_Reporter, ref scriptsThatCouldntBeDeleted, out errorMessage);

            // A failed projection has its output removed, so no partial file is left at the given
            // path.
            if (!result)
                DeleteFileIfExists(projectedFilePath, ref imageFilesThatCouldntBeDeleted);

            return result;
        }
    }
}
