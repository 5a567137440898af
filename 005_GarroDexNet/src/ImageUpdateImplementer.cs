/*
 * Holds one image update as two arrays, image data points and synchronized COG points, exposed
 * through read-write properties with no checking or copying.
 */
using GarroDex.Interfaces;

namespace GarroDex.Net
{
    internal class ImageUpdateImplementer : IImageUpdate
    {
        #region Attributes

        private GarroDexApiSingleton the_api;
        private IVelnonorImagePoint[] image_points;
        private IGarroDexSynchronizedCogPoint[] cogs;

        #endregion
        #region Constructors

        internal ImageUpdateImplementer(GarroDexApiSingleton api)
        {
            // Starts both arrays empty so readers get a zero-length array rather than null. The
            // parameterless constructor leaves both arrays null.
            the_api = api;
            image_points = new IVelnonorImagePoint[0];
            cogs = new IGarroDexSynchronizedCogPoint[0];
        }


        internal ImageUpdateImplementer()
        {
        }

        #endregion
        #region Properties

        public virtual IVelnonorImagePoint[] ImageDataPoints
        {
            get
            {
                return image_points;
            }

            set
            {
                // Keeps the caller's array reference, so later changes to that array show through
                // ImageDataPoints; null is accepted.
                image_points = value;
            }
        }



        public virtual IGarroDexSynchronizedCogPoint[] ImageCogPoints
        {
            get
            {
                return cogs;
            }

            set
            {
                // Same as ImageDataPoints: the reference is stored as given.
                cogs = value;
            }
        }

        #endregion
    }
}
