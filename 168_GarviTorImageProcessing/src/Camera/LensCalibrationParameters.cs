using Newtonsoft.Json;

namespace GarviTor.ImageProcessing.Camera
{
    /// <summary>
    /// One lens as the nona (Hugin) script describes an input image: projection, field of view,
    /// orientation, centre offsets, the a/b/c distortion coefficients and exposure.
    /// </summary>
    public class LensCalibrationParameters
    {
        /// <summary>
        /// The input projections of the script's "f" value.
        /// </summary>
        public enum LensProjection
        {
            Rectilinear = 0,
            Panoramic = 1,
            CircularFisheye = 2,
            FullFrameFisheye = 3,
            Equirectangular = 4
        }

        public LensCalibrationParameters()
        {
        }

        public LensCalibrationParameters(double yaw, double pitch, double roll)
        {
            Yaw = yaw;
            Pitch = pitch;
            Roll = roll;
        }

        [JsonProperty(PropertyName = "lensType")]
        public LensProjection LensType { get; set; } = LensProjection.CircularFisheye;

        /// <summary>
        /// Horizontal field of view in degrees; each of the two lenses covers half the sphere.
        /// </summary>
        [JsonProperty(PropertyName = "fov")]
        public double FOV { get; set; } = 180;

        [JsonProperty(PropertyName = "yaw")]
        public double Yaw { get; set; }

        [JsonProperty(PropertyName = "pitch")]
        public double Pitch { get; set; }

        [JsonProperty(PropertyName = "roll")]
        public double Roll { get; set; }

        [JsonProperty(PropertyName = "horizontalOffset")]
        public double HorizontalOffset { get; set; }

        [JsonProperty(PropertyName = "verticalOffset")]
        public double VerticalOffset { get; set; }

        [JsonProperty(PropertyName = "coeffA")]
        public double CoeffA { get; set; }

        [JsonProperty(PropertyName = "coeffB")]
        public double CoeffB { get; set; }

        [JsonProperty(PropertyName = "coeffC")]
        public double CoeffC { get; set; }

        [JsonProperty(PropertyName = "exposure")]
        public double Exposure { get; set; }
    }
}
