namespace GarroDex.Interfaces
{
    /// <summary>
    /// The VelnonorRGB object represents a single RGB triplet used with the COLOR LASER line probe
    /// </summary>
    public struct VelnonorRGB
    {
        short red;
        short green;
        short blue;

        /// <summary>
        /// Channels are shorts with no clamping, so values outside any colour range, including
        /// negatives, are kept as set.
        /// </summary>
        public short R
        {
            get
            {
                return red;
            }

            set
            {
                this.red = value;
            }
        }
        public short G
        {
            get
            {
                return green;
            }

            set
            {
                this.green = value;
            }
        }
        public short B
        {
            get
            {
                return blue;
            }

            set
            {
                this.blue = value;
            }
        }
    }
}
