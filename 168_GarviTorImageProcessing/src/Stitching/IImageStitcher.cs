namespace GarviTor.ImageProcessing.Stitching
{
    /// <summary>
    /// Blends a projected forward and rearward image into one stitched image.
    /// </summary>
    public interface IImageStitcher
    {
        bool CheckResources(out string errorMessage);

        bool StitchImages(string forwardImageFilePath, string rearwardImageFilePath, double postBlendExposureAdjustment,
            string stitchedImageFilePath, out string errorMessage);
    }
}
