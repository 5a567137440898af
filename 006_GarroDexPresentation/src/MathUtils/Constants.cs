namespace GarroDex.Presentation.MathUtils
{
    /// <summary>
    /// Constant values used by different methods inside the class Utility.
    /// </summary>
    public static class Constants
    {
        /// <summary>
        /// Value to convert from degree to radian.
        /// </summary>
        public const double Deg2Rad = 0.017453292519943295;

        /// <summary>
        /// Value to convert from radian to degree.
        /// </summary>
        public const double Rad2Deg = 57.29577951308232;
    }
}
