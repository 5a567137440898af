/*
 * Sorts values into eight equal bands between Minimum and Maximum, each with a fixed colour.
 * Values above Maximum get a ninth colour, and values below Minimum or with an undefined
 * percentage get one more. The Colours list holds the eight band colours and the above-Maximum
 * colour, in the same order as the branches of GetColor.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using PointsLib.ColourMaps;
using PointsLib.Rendering;

namespace PointsLib.Monitoring.Colour
{
    public class ColourMapEightBlock : ColourMap, IBlockColourMapWithOverflow
    {
        #region Properties

        /// <summary>
        /// Returns the field's list itself rather than a copy; GetColor builds its colours from
        /// literals and does not read this list.
        /// </summary>
        public List<Color> Colours
        {
            get
            {
                return m_DefaultColours;
            }
        }

        private List<Color> m_DefaultColours = new List<Color>()
        {
            Color.FromArgb(0,0,255),
            Color.FromArgb(15, 91, 236),
            Color.FromArgb(0, 226, 224),
            Color.FromArgb(128, 255, 0),
            Color.FromArgb(0, 255, 0),
            Color.FromArgb(255, 255, 0),
            Color.FromArgb(255, 208, 44),
            Color.FromArgb(255, 72, 25),
            Color.FromArgb(255, 0, 0),
        };

        public override PointsLib.ColourMaps.ColourMapTypes Type
        {
            get
            {
                return PointsLib.ColourMaps.ColourMapTypes.EightBlock;
            }
        }

        public override string DisplayName
        {
            get
            {
                return "Blocked";
            }
        }
        #endregion

        #region Constructors
        public ColourMapEightBlock() : base()
        {

        }

        public ColourMapEightBlock(double minimum, double maximum) : base(minimum, maximum) { }

        public ColourMapEightBlock(double range) : base(range) { }
        #endregion

        #region Methods

        /// <summary>
        /// Fixed at eight, matching the bands in GetColor; the colour above Maximum is not counted
        /// as a block.
        /// </summary>
        public int NumberOfBlocks
        {
            get
            {
                return 8;
            }
        }

        public int NumberOfDividers
        {
            get
            {
                return NumberOfBlocks - 1;
            }
        }


        public override Color GetColor(double value)
        {
            // With limits 0 to 80, a value of 35 gives 0.4375, the fourth band. If Maximum equals
            // Minimum, a larger value gives infinity and takes the above-Maximum colour, while an
            // equal value gives NaN.
            double percentLimit = ((value - Minimum) / (Maximum - Minimum));
            // Negative and NaN percentages skip this block and fall through to the final colour.
            if (percentLimit >= 0)
            {
                if (percentLimit < 0.125)
                {
                    return Color.FromArgb(0, 0, 255);
                }
                else if (percentLimit < 0.25)
                {
                    return Color.FromArgb(15, 91, 236);
                }
                else if (percentLimit < 0.375)
                {
                    return Color.FromArgb(0, 226, 224);
                }
                else if (percentLimit < 0.5)
                {
                    return Color.FromArgb(128, 255, 0);
                }
                else if (percentLimit < 0.625)
                {
                    return Color.FromArgb(0, 255, 0);
                }
                else if (percentLimit < 0.75)
                {
                    return Color.FromArgb(255, 255, 0);
                }
                else if (percentLimit < 0.875)
                {
                    return Color.FromArgb(255, 208, 44);
                }
                else if (percentLimit <= 1)
                {
                    return Color.FromArgb(255, 72, 25);
                }
                else if (percentLimit > 1)
                {
                    return Color.FromArgb(255, 0, 0);
                }
            }
            //overflow value we can return anything here
            return Color.FromArgb(191, 0, 255);

        }

        /// <summary>
        /// This map never reports a preset.
        /// </summary>
        public override bool IsAPreset()
        {
            return false;
        }

        #endregion
    }
}
