/*
 * Prepares a forward and a rearward image and then hands them to projection methods that
 * subclasses supply, keeping track of the temporary files it creates along the way. Each public
 * entry point first runs a pre-balance hook for that direction, which by default passes the file
 * through unchanged. It then runs a shared chain that can apply CLAHE and then auto gamma, and
 * each enabled stage writes a new prefixed file into the output folder. A boolean travels with
 * each intermediate path and says whether that file is one this class wrote and may remove. A
 * failed delete never stops processing: it only increments a counter that the caller passes by
 * ref.
 */
using System;
using System.Diagnostics;
using System.IO;
using GarviTor.ImageMagick;
using GarviTor.ImageProcessing.Stitching;
using GarviTor.Utilities.FileHandling;

namespace GarviTor.ImageProcessing.Projecting
{
    /// <summary>
    /// Subclasses implement the three ProjectPreprocessed methods, and they may override the
    /// pre-balance hooks and the post-blend exposure adjustment.
    /// </summary>
    public abstract class ImageProjector
    {
        /// <summary>
        /// The ApplyCLAHE and ApplyAutoGamma flags decide both whether the constructor checks for
        /// resources and which preparation stages run; the CLAHE tile, bin and clip values go
        /// straight through to the CLAHE call.
        /// </summary>
        protected readonly StitchingParameters m_ProcessingParameters;

        /// <summary>
        /// Message callback handed on to the CLAHE and auto gamma routines.
        /// </summary>
        protected readonly Action<string> m_Reporter;
        /// <summary>
        /// True only when a message has been stored. The constructor stores one only when CLAHE or
        /// auto gamma is requested and the resource check fails, so with both turned off this stays
        /// false unless a subclass sets it.
        /// </summary>
        public bool InitialisationError => !string.IsNullOrEmpty(InitialisationErrorMessage);
        public string InitialisationErrorMessage { get; protected set; }

        protected ImageProjector(StitchingParameters processingParameters, Action<string> reporter)
        {
            m_ProcessingParameters = processingParameters;
            m_Reporter = reporter;

            // In case we're going to need them, check that all we need from ImageMagick is available
            if (m_ProcessingParameters.ApplyAutoGamma || m_ProcessingParameters.ApplyCLAHE)
            {
                // Are all the resources we need to use ImageMagick available? If not, don't.
                if (!ImageMagickInfo.ResourcesFound(out var errorMessage))
                {
                    // Construction still completes; the problem shows only through
                    // InitialisationError.
                    InitialisationErrorMessage = errorMessage;
                }
            }
        }

        /// <summary>
        /// Receives paths that have already been through preparation, so deleting those inputs is
        /// left to ProjectPairForStitching.
        /// </summary>
        public abstract bool ProjectPreprocessedPairForStitching(string preprocessedForwardFilePath, 
            string preprocessedRearwardFilePath, string outputFolder, int stitchedImageHeight, 
            ref int scriptsThatCouldntBeDeleted, ref int imageFilesThatCouldntBeDeleted,
            out string projectedForwardFilePath, out string projectedRearwardFilePath, out string errorMessage);

        public abstract bool ProjectPreprocessedForwardToRectangular(string preprocessedForwardFilePath, string projectedForwardFilePath,
            ref int scriptsThatCouldntBeDeleted, ref int imageFilesThatCouldntBeDeleted,
            out string errorMessage);

        public abstract bool ProjectPreprocessedRearwardToRectangular(string preprocessedRearwardFilePath, string projectedRearwardFilePath,
            ref int scriptsThatCouldntBeDeleted, ref int imageFilesThatCouldntBeDeleted,
            out string errorMessage);

        /// <summary>
        /// Runs the forward pre-balance hook and then the shared CLAHE and auto gamma chain. On
        /// return, preprocessingFileCanBeDeleted tells the caller whether outputFilePath is a
        /// temporary file to delete after use.
        /// </summary>
        public bool PrepareForwardForProjection(string originalFilePath, string outputFolder, ref int imageFilesThatCouldntBeDeleted,
            out bool preprocessingFileCanBeDeleted, out string outputFilePath, out string errorMessage)
        {
            // Process the file before we apply an exposure compensation
            var inputFilePath = originalFilePath;
            if (!ForwardPreBalanceProcessing(
                    inputFilePath,
                    outputFolder, ref imageFilesThatCouldntBeDeleted, out preprocessingFileCanBeDeleted,
                    out var filePathAfterPreBalanceProcessing, out errorMessage))
            {
                // Pre-balance failed, so no prepared file exists; the path is blanked and
                // errorMessage comes from the hook.
                outputFilePath = "";
                return false;
            }

            var prepared = CommonPreparationForProjection(
                Path.GetFileName(originalFilePath), 
                filePathAfterPreBalanceProcessing, outputFolder, 
                preprocessingFileCanBeDeleted, ref imageFilesThatCouldntBeDeleted,
                out outputFilePath, out errorMessage);
            // Any CLAHE or auto gamma stage means the returned path is a file this class wrote, so
            // it becomes deletable even if the pre-balance output was not. For example, a
            // pass-through pre-balance gives false, and with CLAHE enabled the flag becomes true.
            preprocessingFileCanBeDeleted |= m_ProcessingParameters.ApplyCLAHE || m_ProcessingParameters.ApplyAutoGamma;
            return prepared;
        }


        /// <summary>
        /// Same steps as the forward preparation, except that it calls the rearward pre-balance
        /// hook.
        /// </summary>
        public bool PrepareRearwardForProjection(string originalFilePath, string outputFolder, ref int imageFilesThatCouldntBeDeleted,
            out bool preprocessingFileCanBeDeleted, out string outputFilePath, out string errorMessage)
        {
            // Process the file before we apply an exposure compensation
            var inputFilePath = originalFilePath;
            if (!RearwardPreBalanceProcessing(
                inputFilePath,
                outputFolder, ref imageFilesThatCouldntBeDeleted, out preprocessingFileCanBeDeleted,
                out var filePathAfterPreBalanceProcessing, out errorMessage))
            {
                outputFilePath = "";
                return false;
            }

            var prepared = CommonPreparationForProjection(
                Path.GetFileName(originalFilePath), filePathAfterPreBalanceProcessing, outputFolder,
                preprocessingFileCanBeDeleted, ref imageFilesThatCouldntBeDeleted,
                out outputFilePath, out errorMessage);
            preprocessingFileCanBeDeleted |= m_ProcessingParameters.ApplyCLAHE || m_ProcessingParameters.ApplyAutoGamma;
            return prepared;
        }
        
        /// <summary>
        /// Prepares both images and projects them as a pair, then deletes whichever prepared files
        /// are temporary, whether or not the projection succeeded. Both output paths start empty,
        /// so a failure during preparation returns blank paths.
        /// </summary>
        public bool ProjectPairForStitching(string forwardFilePath, string rearwardFilePath, string outputFolder, int stitchedImageHeight,
            ref int scriptsThatCouldntBeDeleted, ref int imageFilesThatCouldntBeDeleted,
            out string projectedForwardFilePath, out string projectedRearwardFilePath, out string errorMessage)
        {
            projectedForwardFilePath = "";
            projectedRearwardFilePath = "";

            if (!PrepareForwardForProjection(forwardFilePath,
                    outputFolder, ref imageFilesThatCouldntBeDeleted,
                    out var forwardPreprocessingFileCanBeDeleted,
                    out var forwardFilePathToProject, out errorMessage))
            {
                return false;
            }


            if (!PrepareRearwardForProjection(rearwardFilePath,
                    outputFolder, ref imageFilesThatCouldntBeDeleted,
                    out var rearwardPreprocessingFileCanBeDeleted,
                    out var rearwardFilePathToProject, out errorMessage))
            {
                // The forward file is already prepared at this point, so its temporary copy has to
                // be removed here or it would stay in the output folder.
                if (forwardPreprocessingFileCanBeDeleted)
                {
                    DeleteFileIfExists(forwardFilePathToProject, ref imageFilesThatCouldntBeDeleted);
                }
                return false;
            }

            var stitchingOk = ProjectPreprocessedPairForStitching(
                forwardFilePathToProject, rearwardFilePathToProject, outputFolder, stitchedImageHeight,
                ref scriptsThatCouldntBeDeleted, ref imageFilesThatCouldntBeDeleted,
                out projectedForwardFilePath, out projectedRearwardFilePath,
                out errorMessage);

            // This cleanup runs after the projection call whatever its result, and stitchingOk is
            // returned only afterwards.
            if (forwardPreprocessingFileCanBeDeleted)
            {
                DeleteFileIfExists(forwardFilePathToProject, ref imageFilesThatCouldntBeDeleted);
            }

            if (rearwardPreprocessingFileCanBeDeleted)
            {
                DeleteFileIfExists(rearwardFilePathToProject, ref imageFilesThatCouldntBeDeleted);
            }

            return stitchingOk;
        }

        /// <summary>
        /// Prepares the forward image in the folder of the target path, then projects the prepared
        /// file to that path.
        /// </summary>
        public bool ProjectForwardToRectangular(string forwardFilePath, string projectedForwardFilePath,
            ref int scriptsThatCouldntBeDeleted, ref int imageFilesThatCouldntBeDeleted,
            out string errorMessage)
        {
            if (!PrepareForwardForProjection(forwardFilePath,
                Path.GetDirectoryName(projectedForwardFilePath),
                ref imageFilesThatCouldntBeDeleted,
                out var forwardPreprocessingFileCanBeDeleted,
                out var forwardFilePathToProject, out errorMessage))
            {
                return false;
            }

            // We have everything we need, so effect the projection
            if (!ProjectPreprocessedForwardToRectangular(forwardFilePathToProject, projectedForwardFilePath,
                ref scriptsThatCouldntBeDeleted, ref imageFilesThatCouldntBeDeleted, out errorMessage))
            {
                // When projection fails, the temporary prepared file is removed before returning.
                if (forwardPreprocessingFileCanBeDeleted)
                {
                    DeleteFileIfExists(forwardFilePathToProject, ref imageFilesThatCouldntBeDeleted);
                }
                return false;
            }

            return true;
        }

        /// <summary>
        /// Rearward counterpart of ProjectForwardToRectangular, with the same preparation and the
        /// same cleanup on failure.
        /// </summary>
        public bool ProjectRearwardToRectangular(string rearwardFilePath, string projectedRearwardFilePath,
            ref int scriptsThatCouldntBeDeleted, ref int imageFilesThatCouldntBeDeleted,
            out string errorMessage)
        {
            if (!PrepareRearwardForProjection(rearwardFilePath,
                Path.GetDirectoryName(projectedRearwardFilePath),
                ref imageFilesThatCouldntBeDeleted,
                out var rearwardPreprocessingFileCanBeDeleted,
                out var rearwardFilePathToProject, out errorMessage))
            {
                return false;
            }

            // We have everything we need, so effect the projection
            if (!ProjectPreprocessedRearwardToRectangular(rearwardFilePathToProject, projectedRearwardFilePath,
                ref scriptsThatCouldntBeDeleted, ref imageFilesThatCouldntBeDeleted, out errorMessage))
            {
                if (rearwardPreprocessingFileCanBeDeleted)
                {
                    DeleteFileIfExists(rearwardFilePathToProject, ref imageFilesThatCouldntBeDeleted);
                }
                return false;
            }

            return true;
        }

        public virtual double GetPostBlendExposureAdjustment() => 0;

        /// <summary>
        /// Default hook that passes the input through unchanged and marks it as not deletable, so
        /// later cleanup leaves the caller's original file in place.
        /// </summary>
        protected virtual bool ForwardPreBalanceProcessing(string inputFilePath, string outputFolder, ref int imageFilesThatCouldntBeDeleted, 
            out bool fileToProcessCanBeDeleted, out string outputFilePath, out string errorMessage) 
                => NoPreBalance(inputFilePath, out fileToProcessCanBeDeleted, out outputFilePath, out errorMessage);

        protected virtual bool RearwardPreBalanceProcessing(string inputFilePath, string outputFolder, ref int imageFilesThatCouldntBeDeleted, 
            out bool fileToProcessCanBeDeleted, out string outputFilePath, out string errorMessage) 
                => NoPreBalance(inputFilePath, out fileToProcessCanBeDeleted, out outputFilePath, out errorMessage);

        /// <summary>
        /// Called after each stage of the chain: it removes the stage's input when that input is a
        /// temporary file, and removes the stage's output when the stage failed.
        /// </summary>
        protected void CleanUpAfterProcessing(bool fileToProcessCanBeDeleted, string inputFilePath, string outputFilePath, bool processingOK, ref int imageFilesThatCouldntBeDeleted)
        {
            // If we created a temporary file and it can be deleted, delete it
            if (fileToProcessCanBeDeleted)
            {
                DeleteFileIfExists(inputFilePath, ref imageFilesThatCouldntBeDeleted);
            }

            // If we created a temporary file as output and we failed to process it, delete it
            if (!processingOK)
            {
                DeleteFileIfExists(outputFilePath, ref imageFilesThatCouldntBeDeleted);
            }
        }

        /// <summary>
        /// A failed delete is added to the caller's count instead of stopping processing.
        /// </summary>
        protected void DeleteFileIfExists(string filePath, ref int filesThatCouldntBeDeleted)
        {
            if (!Utilities.FileHandling.FileUtilities.CrossPlatformDeleteFileIfExists(filePath))
            {
                ++filesThatCouldntBeDeleted;
            }
        }

        private bool NoPreBalance(string inputFilePath, out bool fileToProcessCanBeDeleted,
            out string outputFilePath, out string errorMessage)
        {
            fileToProcessCanBeDeleted = false;
            outputFilePath = inputFilePath;
            errorMessage = "";
            return true;
        }

        /// <summary>
        /// Applies CLAHE and then auto gamma, each only when enabled, feeding each stage's output
        /// into the next. For example, with both enabled and a pass-through pre-balance, IMG.jpg
        /// gives CLAHE_IMG.jpg while the original is kept because the flag is false. Auto gamma
        /// then gives AutoGamma_IMG.jpg, and CLAHE_IMG.jpg is deleted because the flag has become
        /// true.
        /// </summary>
        private bool CommonPreparationForProjection(string originalFileName, string inputFilePath, string outputFolder, bool fileToProcessCanBeDeleted, ref int imageFilesThatCouldntBeDeleted, out string outputFilePath,
            out string errorMessage)
        {
            // Output will be the input, unless processing changes it along the way
            outputFilePath = inputFilePath;

            // Holds the file the next stage reads, while outputFilePath holds the file returned to
            // the caller.
            var filePathAfterAllProcessing = inputFilePath;

            // CLAHE happens first if applicable
            if (m_ProcessingParameters.ApplyCLAHE)
            {
                // The name is built from the original file name rather than from the pre-balance
                // output.
                var claheOutputFilePath = Path.Combine(outputFolder, "CLAHE_" + originalFileName);
                var claheOk = CLAHE.ApplyCLAHE(filePathAfterAllProcessing,
                    m_ProcessingParameters.CLAHETileSize,
                    m_ProcessingParameters.CLAHEBinCount,
                    m_ProcessingParameters.CLAHEClip,
                    claheOutputFilePath, m_Reporter, out errorMessage);

                // Cleanup runs before the failure check, so a failed stage still removes a
                // temporary input and its partial output.
                CleanUpAfterProcessing(fileToProcessCanBeDeleted, filePathAfterAllProcessing, claheOutputFilePath, claheOk, ref imageFilesThatCouldntBeDeleted);
                if (!claheOk)
                {
                    return false;
                }

                // We've processed the file in place, so clean up as we go
                fileToProcessCanBeDeleted = true;
                // The flag set just above makes the CLAHE output deletable, so the auto gamma
                // stage removes it once it has been read.
                filePathAfterAllProcessing = claheOutputFilePath;
                outputFilePath = claheOutputFilePath;
            }

            // Auto-gamma application can either be for the original image or for the CLAHE corrected image
            if (m_ProcessingParameters.ApplyAutoGamma)
            {
                var autoGammaOutputFilePath = Path.Combine(outputFolder, "AutoGamma_" + originalFileName);
                var autoGammaOk = AutoGamma.ApplyAutoGamma(filePathAfterAllProcessing, autoGammaOutputFilePath, m_Reporter,
                    out errorMessage);

                // If CLAHE ran, this removes the CLAHE file whether or not auto gamma succeeded.
                CleanUpAfterProcessing(fileToProcessCanBeDeleted, filePathAfterAllProcessing, autoGammaOutputFilePath, autoGammaOk, ref imageFilesThatCouldntBeDeleted);
                if (!autoGammaOk)
                {
                    return false;
                }

                // filePathAfterAllProcessing is not moved on here because no later stage reads it.
                fileToProcessCanBeDeleted = true;
                outputFilePath = autoGammaOutputFilePath;
            }

            // This is also reached when neither stage is enabled; in that case outputFilePath is
            // still the input path.
            errorMessage = "";
            return true;
        }



    }
}
