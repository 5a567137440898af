/*
 * Colours values by their size. A value whose absolute size is below Minimum is white. Any other
 * value is clamped to plus or minus Maximum and scaled to a level from 0 to 255, which drives one
 * colour ramp for negative values and another for zero and positive values.
 */
using System;
using System.Linq;
using System.Drawing;
using PointsLib.ColourMaps;
using PointsLib.Rendering;

namespace PointsLib.Monitoring.Colour
{
    public partial class ColourMapPPL : ColourMap, IGradientColourMap
    {
        #region Constructors
        public override PointsLib.ColourMaps.ColourMapTypes Type
        {
            get
            {
                return PointsLib.ColourMaps.ColourMapTypes.PPL;
            }
        }

        public ColourMapPPL(double minimum, double maximum)
            : base(minimum, maximum)
        {
        }

        public ColourMapPPL()
        {
        }


        #endregion

        public override Color GetColor(double value)
        {
            // Minimum is compared with the absolute value, so it works as a dead band around zero:
            // with Minimum 2, both -1 and 1 are white.
            if (Math.Abs(value) >= this.Minimum)
            {
                return GetColorPPL(value);
            }
            else
            {
                return Color.White;
            }

        }

        private Color GetColorPPL(double value)
        {
            //make sure the result is between 0 and 255
            value = Math.Abs(value) > Maximum ? Math.Sign(value) * Maximum : value;
            // With Maximum 10 a value of 4 gives level 102, and a value of 12, clamped to 10,
            // gives 255.
            int rgb = (int)Math.Min(255, 255 * (Math.Abs(value) / this.Maximum));

            if (value < 0)
            //red/orange/yello/white
            {
                //invert values of variables for this scale
                rgb = 255 - rgb;
                // After inversion, level 102 becomes 153, which gives b 50, g 255 and r 255.
                int b = Math.Min(255, Math.Max(((rgb < 128) ? 255 - rgb * 2 : (rgb - 128) * 2), 0));
                int r = 255;
                int g = Math.Min(255, Math.Max(((rgb < 128) ? rgb * 2 : 255), 0));
                return Color.FromArgb(b, g, r);
            }
            else
            //blue/cyan/green/yellow
            {
                // For level 102, r is 255 minus 25, which is 230; b is 15 because the level is at
                // least 80; g is 255 minus 22 times 3, which is 189.
                int r = Math.Min(255, Math.Max(255 - (int)(0.25 * rgb), 0));
                int b = Math.Min(255, Math.Max(((rgb < 80) ? 255 - rgb * 3 : 15), 0));
                int g = Math.Min(255, Math.Max(((rgb < 80) ? 255 : (rgb < 160 ? 255 - (rgb - 80) * 3 : 15 + (int)(0.25 * (rgb - 160)))), 0));
                return Color.FromArgb(r, g, b);
            }
        }

        public override bool IsAPreset()
        {
            return false;
        }


    }
}
