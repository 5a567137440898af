/*
 * Produces up to three outputs from one raw pair: a stitched image, a projected forward image and
 * a projected rearward image. ProcessFilePair runs the requested outputs in that fixed order
 * through one ImagePairProjector, so they share its cached preprocessed files. Those files are
 * deleted only after every requested step succeeds.
 */
using GarviTor.ImageProcessing.Projecting;
using GarviTor.ImageProcessing.Stitching;
using GarviTor.Utilities.FileHandling;

namespace Stitcher.Common
{
    public class ProjectAndStitcher
    {
        private readonly ImagePairProjector m_PairProjector;
        private readonly IImageStitcher m_Stitcher;

        public ProjectAndStitcher(ImageProjector projector, IImageStitcher stitcher, string rawForwardFilePath, string rawRearwardFilePath, string processingFilesFolder)
        {
            m_PairProjector = new ImagePairProjector(projector, rawForwardFilePath, rawRearwardFilePath, processingFilesFolder);
            m_Stitcher = stitcher;
        }

        public bool ProcessFilePair(string stitchedFilePath, string projectedForwardFilePath, string projectedRearwardFilePath, out int imageFilesThatCouldntBeDeleted, out int scriptsThatCouldntBeDeleted, out string errorMessage)
        {
            errorMessage = "";
            imageFilesThatCouldntBeDeleted = 0;
            scriptsThatCouldntBeDeleted = 0;
            // A null or empty output path means that output is not requested.
            bool stitch = !string.IsNullOrEmpty(stitchedFilePath);
            bool projectForwardImage = !string.IsNullOrEmpty(projectedForwardFilePath);
            bool projectRearwardImage = !string.IsNullOrEmpty(projectedRearwardFilePath);

            if (!stitch && !projectForwardImage && !projectRearwardImage)
            {
                errorMessage = "No output files specified.";
                return false;
            }
            // The first failing step returns at once. ClearUp is then skipped, so the preprocessed
            // files are left in place.
            if (stitch && !Stitch(stitchedFilePath, ref imageFilesThatCouldntBeDeleted, ref scriptsThatCouldntBeDeleted, out errorMessage))
            {
                return false;
            }
            if (projectForwardImage && !ProjectForwardImage(projectedForwardFilePath, ref scriptsThatCouldntBeDeleted, ref imageFilesThatCouldntBeDeleted, out errorMessage))
            {
                return false;
            }
            if (projectRearwardImage && !ProjectRearwardImage(projectedRearwardFilePath, ref scriptsThatCouldntBeDeleted, ref imageFilesThatCouldntBeDeleted, out errorMessage))
            {
                return false;
            }
            // Runs last, so the preprocessed files shared by all three steps are not deleted
            // before the later steps use them.
            ClearUp();
            return true;
        }


        /// <summary>
        /// Projects the pair, blends it with the projector's post-blend exposure adjustment, then
        /// deletes the two temporary projected files. Each file that fails to delete adds one, so
        /// two failures add 2. A stitching failure returns before the deletion step.
        /// </summary>
        public bool Stitch(string stitchedFilePath, ref int imageFilesThatCouldntBeDeleted, ref int scriptsThatCouldntBeDeleted, out string errorMessage)
        {
            // Project
            if (!m_PairProjector.ProjectPairForStitching(ref imageFilesThatCouldntBeDeleted, ref scriptsThatCouldntBeDeleted, out var projectedForwardFilePath, out var projectedRearwardFilePath, out errorMessage))
            {
                return false;
            }

            // Stitch
            if (!m_Stitcher.StitchImages(projectedForwardFilePath, projectedRearwardFilePath, m_PairProjector.PostBlendExposureAdjustment, stitchedFilePath, out errorMessage))
            {
                return false;
            }

            // Clean up
            if (!FileUtilities.CrossPlatformDeleteFileIfExists(projectedForwardFilePath))
            {
                imageFilesThatCouldntBeDeleted++;
            }
            if (!FileUtilities.CrossPlatformDeleteFileIfExists(projectedRearwardFilePath))
            {
                imageFilesThatCouldntBeDeleted++;
            }
            return true;
        }

        /// <summary>
        /// Note the argument order here is scripts then images, the reverse of Stitch.
        /// </summary>
        public bool ProjectForwardImage(string projectedForwardFilePath, ref int scriptsThatCouldntBeDeleted, ref int imageFilesThatCouldntBeDeleted, out string errorMessage)
        {
            return m_PairProjector.ProjectForwardImage(projectedForwardFilePath, ref scriptsThatCouldntBeDeleted, ref imageFilesThatCouldntBeDeleted, out errorMessage);
        }

        public bool ProjectRearwardImage(string projectedRearwardFilePath, ref int scriptsThatCouldntBeDeleted, ref int imageFilesThatCouldntBeDeleted, out string errorMessage)
        {
            return m_PairProjector.ProjectRearwardImage(projectedRearwardFilePath, ref scriptsThatCouldntBeDeleted, ref imageFilesThatCouldntBeDeleted, out errorMessage);
        }

        public void ClearUp()
        {
            m_PairProjector.ClearUp();
        }
    }
}
