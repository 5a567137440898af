/*
 * Shared display strings: the product names shown for each probe model and the numeric formats for
 * angles and encoder temperature.
 */
namespace GarroDex.Presentation
{
    public static class Constants
    {
        public static class ProductNames
        {
            public const string IProbe = "iProbe";
            public const string LaserLineV1 = "LLP V1";
            public const string LaserLineV2 = "LLP V2";
            public const string LaserLineV3 = "LLP V3";
            public const string LaserLineV4 = "LLP Edge";
            public const string LaserLineV5 = "LLP ES";
            public const string LaserLineV6 = "LLP HD";
            public const string LaserLineV6DS = "LLP DS";
            public const string LaserLineV6SD = "LLP SD";
            public const string LaserLineV6Color = "Prizm";
            public const string LaserLineV7R = "VELNONORBlu xR";
            public const string LaserLineV7P = "VELNONORBlu xP";
            public const string LaserLineV7S = "VELNONORBlu xS";
            public const string LaserLineV7E = "VELNONORBlu xE";
        }

        /// <summary>
        /// Pads to three integer digits and four decimals, so 12.5 formats as 012.5000° and
        /// 359.99999 rounds to 360.0000°.
        /// </summary>
        public const string EulerAngleFormat = "{0:000.0000}°";
        public const string EncoderAngleFormat = "{0:000.0000}°";
        /// <summary>
        /// Temperature uses the same pattern, including the degree sign.
        /// </summary>
        public const string EncoderTemperatureFormat = "{0:000.0000}°";
    }
}
