using GarviTor.Utilities.FileHandling;

namespace GarviTor.Vision
{
    /// <summary> Default constants and values for the shared vision system code. </summary>
    public static class VisionSystemConstants
    {
        /// <summary> Gets width and height of the un-processed raw image. </summary>
        /// <value> The width of the raw image in pixels. </value>
        public static int RawImageWidthInPixels { get; set; } = 1920;
        /// <summary>
        /// The raw image is square, so height always follows width, including after a change to the
        /// width setter.
        /// </summary>
        public static int RawImageHeightInPixels => RawImageWidthInPixels;

        /// <summary> Gets width and height of the file after stitching. </summary>
        /// <value> The width of the stitched image in pixels. </value>
        public static int StitchedImageWidthInPixels => 2 * RawImageWidthInPixels;
        /// <summary>
        /// Two square lens images side by side: a width of 1920 gives a 3840 x 1920 stitched image,
        /// which is a 2:1 full-sphere panorama.
        /// </summary>
        public static int StitchedImageHeightInPixels => RawImageHeightInPixels;


        /// <summary> Gets the width in radians of the stitched image. </summary>
        /// <value> The width of the stitched image in radians. </value>
        public static double StitchedImageWidthInRadians { get; } = System.Math.PI * 2;

        /// <summary> Gets the height in radians of the stitched image. </summary>
        /// <value> The height of the stitched image in radians. </value>
        public static double StitchedImageHeightInRadians { get; } = System.Math.PI;
    }
}
