namespace PointsLib.Images.ImageProcessing
{
    /// <summary>
    /// Represents an object storing the width of a raster, the horizontal field of view and the resolution for a raster image.
    /// </summary>
    public class RasterDimensions
    {
        #region Public properties

        /// <summary>
        /// Width of the raster.
        /// </summary>
        public double RasterWidthResolution { get; private set; }

        /// <summary>
        /// Horizontal field of view.
        /// </summary>
        public double HorizontalFieldOfView { get; private set; }

        /// <summary>
        /// Angular resolution.
        /// </summary>
        public double AngularResolution { get; private set; }

        #endregion


        #region Private constructor

        /// <summary>
        /// Create an instance of <see cref="RasterDimensions"/>.
        /// </summary>
        /// <param name="width"></param>
        /// <param name="horizontalFieldOfView"></param>
        /// <param name="angularResolution"></param>
        private RasterDimensions(double width, double horizontalFieldOfView, double angularResolution)
        {
            RasterWidthResolution = width;
            HorizontalFieldOfView = horizontalFieldOfView;
            AngularResolution = angularResolution;
        }

        #endregion


        #region Public methods

        /// <summary>
        /// Set the dimensions of the raster using the width.
        /// </summary>
        /// <param name="width"></param>
        /// <param name="horizontalFieldOfView"></param>
        public void SetDimensionsUsingWidth(double width, double horizontalFieldOfView)
        {
            RasterWidthResolution = width;
            HorizontalFieldOfView = horizontalFieldOfView;
            // Angular resolution is field of view per pixel, e.g. 80 over 1000 gives 0.08; a width
            // of 0 gives infinity.
            AngularResolution = horizontalFieldOfView / width;
        }

        /// <summary>
        /// Set the dimensions of the raster using the angular resolution.
        /// </summary>
        /// <param name="angularResolution"></param>
        /// <param name="horizontalFieldOfView"></param>
        public void SetDimensionsUsingAngularResolution(double angularResolution, double horizontalFieldOfView)
        {
            // Inverse of the width form: 80 over 0.08 gives a width of 1000.
            RasterWidthResolution = horizontalFieldOfView / angularResolution;
            HorizontalFieldOfView = horizontalFieldOfView;
            AngularResolution = angularResolution;
        }
        #endregion


        #region Factory class

        /// <summary>
        /// Factory class for creating <see cref="RasterDimensions"/>.
        /// </summary>
        public static class Factory
        {
            /// <summary>
            /// Create a <see cref="RasterDimensions"/> instance using the width of the raster.
            /// </summary>
            /// <param name="width"></param>
            /// <param name="horizontalFieldOfView"></param>
            /// <returns></returns>
            public static RasterDimensions CreateDimensionsUsingWidth(double width, double horizontalFieldOfView)
            {
                return new RasterDimensions(width, horizontalFieldOfView, horizontalFieldOfView / width);
            }

            /// <summary>
            /// Create a <see cref="RasterDimensions"/> instance using the angular resolution.
            /// </summary>
            /// <param name="angularResolution"></param>
            /// <param name="horizontalFieldOfView"></param>
            /// <returns></returns>
            public static RasterDimensions CreateDimensionsUsingAngularResolution(double angularResolution, double horizontalFieldOfView)
            {
                return new RasterDimensions(horizontalFieldOfView / angularResolution, horizontalFieldOfView, angularResolution);
            }

            /// <summary>
            /// Create a <see cref="RasterDimensions"/> instance using the default dimensions.
            /// </summary>
            /// <returns></returns>
            public static RasterDimensions CreateDimensionsUsingDefaults()
            {
                // The defaults give an angular resolution of 0.08 field-of-view units per pixel.
                double horizontalFieldOfView = 80;
                double rasterWidthResolution = 1000;

                return new RasterDimensions(rasterWidthResolution, horizontalFieldOfView, horizontalFieldOfView / rasterWidthResolution);
            }
        }

        #endregion
    }
}
