/*
 * Implements IImageStitcher by blending two images with enblend. When a nonzero exposure change is
 * requested, it applies that change afterwards with the ImageMagick AdjustExposure step. The
 * reporter given at construction is passed to both stages. CheckResources tests only for the
 * enblend files.
 */
using System;
using System.Collections.Generic;
using GarviTor.General.Extensions;
using GarviTor.General.FileHandling;
using GarviTor.ImageMagick;
using GarviTor.ImageProcessing.Stitching;
using GarviTor.Utilities.FileHandling;

namespace GarviTor.Enblend
{
    public class EnblendStitcher : IImageStitcher
    {
        private Action<String> m_Reporter;

        public EnblendStitcher(Action<String> reporter)
        {
            m_Reporter = reporter;
        }

        public Boolean CheckResources(out String errorMessage)
        {
            if (EnblendInfo.ResourcesFound() == false)
            {
                errorMessage = "Cannot locate required Enblend resources to process.";
                return false;
            }

            errorMessage = "";
            return true;
        }

        public Boolean StitchImages(String forwardImageFilePath, String rearwardImageFilePath, double postBlendExposureAdjustment, String stitchedImageFilePath, out String errorMessage)
        {
            // With a zero adjustment enblend writes straight to the final path. Otherwise it
            // writes to a name with "_preExpAdj" appended, and that file is the input to the
            // adjustment.
            String preExpAdjStitchedImageFilePath = stitchedImageFilePath;
            if (postBlendExposureAdjustment != 0)
            {
                preExpAdjStitchedImageFilePath = stitchedImageFilePath.AppendToFileName("_preExpAdj");
            }

            // The rearward image is listed first, so it comes before the forward image on the
            // enblend command line.
            if (Blend.BlendImages(new List<String>() { rearwardImageFilePath, forwardImageFilePath },
                preExpAdjStitchedImageFilePath, m_Reporter, out errorMessage)== false)
            {
                return false;
            }

            if (postBlendExposureAdjustment != 0)
            {
                var success = AdjustExposure.IMAdjustExposure(preExpAdjStitchedImageFilePath, postBlendExposureAdjustment, stitchedImageFilePath, m_Reporter, out errorMessage);
                // The intermediate file is deleted whether or not the adjustment succeeded, and
                // the adjustment's result and error message are returned as they are.
                FileUtilities.CrossPlatformDeleteFileIfExists(preExpAdjStitchedImageFilePath);
                return success;
            }

            errorMessage = "";
            return true;
        }
    }
}
