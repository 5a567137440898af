/*
 * Two-colour gradient map that runs from a dark grey to white by default, or between two given
 * colours. It never counts as a preset.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using PointsLib.ColourMaps;
using PointsLib.Localisation;
using PointsLib.Rendering;

namespace PointsLib.Monitoring.Colour
{
    public class ColourMapGreyScale : ColourMapGradients, IGradientColourMap
    {

        /// <summary>
        /// This static list is passed to the base class by both constructors that use the default
        /// colours.
        /// </summary>
        private static readonly List<Color> s_DefaultColours =
            new List<Color>
            {
                Color.FromArgb(60, 60, 60),         // black
                Color.FromArgb(255, 255, 255)       // white
            };

        public override ColourMapTypes Type
        { get { return ColourMapTypes.GreyScale; } }

        public override string DisplayName
        { get { return UIStrings.GREYSCALE; } }

        /// <summary>
        /// Leaves the limits at zero, as the base default does, but takes the grey colours.
        /// </summary>
        public ColourMapGreyScale()
            : base(0.0, 0.0, s_DefaultColours)
        {
        }

        public ColourMapGreyScale(double minimum, double maximum)
            : base(minimum, maximum, s_DefaultColours)
        {
        }

        /// <summary>
        /// The minimum colour goes first in the list, so it is the colour at the lower limit.
        /// </summary>
        public ColourMapGreyScale(double minimum, double maximum, Color minimumColour, Color maximumColour)
            : base(minimum, maximum, new List<Color> { minimumColour, maximumColour })
        {
        }
        /// <summary>
        /// Always false, so no greyscale range is ever treated as a preset.
        /// </summary>
        public override bool IsAPreset()
        {
            return false;
        }
    }
}
