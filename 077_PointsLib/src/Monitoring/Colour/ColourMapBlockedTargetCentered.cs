/*
 * Six-colour blocked map centred on a target value, with limits at the target minus and plus a
 * margin. NominalRange is kept at the rounded midpoint after each constructor and each limit
 * change. GetColor scales a value into the limits and picks one of the six colours. The static
 * helpers build a temporary instance only to read its presets.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Runtime.CompilerServices;

using PointsLib.ColourMaps;
using PointsLib.Rendering;

namespace PointsLib.Monitoring.Colour
{
    public class ColourMapBlockedTargetCentered : ColourMap, IBlockColourMapWithOverflow
    {
        /// <summary>
        /// Half-width used when no margin is given. Target 0.1 gives limits 0.08 and 0.12.
        /// </summary>
        private const double s_DefaultRange = 0.02;
        private List<Color> m_Colours = new List<Color>
            {
                Color.FromArgb(255, 255, 255),      // white
                Color.FromArgb(217, 217, 217),      // light grey
                Color.FromArgb(0, 113, 193),       // blue
                Color.FromArgb(146, 209, 79),      // green
                Color.FromArgb(255, 255, 0),    // yellow
                Color.FromArgb(255, 0, 0)       // red
            };
       
        public override ColourMapTypes Type
        { get { return ColourMapTypes.BlockedTargetCentered; } }

        public override CustomColourMapTypes AllowedCustomRangeType
        {
            get { return CustomColourMapTypes.Range; }

        }

        public List<Color> Colours
        {
            get { return m_Colours; }
        }

        /// <summary>
        /// A new list is built on each call, so changes a caller makes to it do not carry over to
        /// later calls.
        /// </summary>
        public override List<double> Presets { get { return new List<double>{0.05, 0.075, 0.1,0.3}; } }

        public static double DefaultMM
        {
            // Index 2 is 0.1, so this yields 100.
            get { return new ColourMapBlockedTargetCentered().Presets[2] * 1000; }
        }
        public static bool IsAPreset(double rangeInMM)
        {
            double presetInM = rangeInMM / 1000;
            var map = new ColourMapBlockedTargetCentered();
            return map.Presets.Contains(presetInM);
        }

        public override bool IsAPreset()
        {
            // For a centred map the rounded midpoint is the target itself, so limits 0.08 and 0.12
            // match the 0.1 preset.
            return this.Presets.Contains(Math.Round((Maximum + Minimum) / 2, 3));
        }
        public override string DisplayName
        {
            get
            {
                return "Target Centred";
            }
        }

        public ColourMapBlockedTargetCentered()
        {
        }

        public ColourMapBlockedTargetCentered(double target, double margin) : base(target - margin, target + margin)
        {
            SetNominalRange();
        }

        public ColourMapBlockedTargetCentered(double target) : base(target - s_DefaultRange, target + s_DefaultRange)
        {
            SetNominalRange();
        }

        /// <summary>
        /// The argument is the new target, not a width. A value of 0.075 gives limits 0.055 and
        /// 0.095, both rounded to three places before Range is computed.
        /// </summary>
        public override void ChangeRange(double range)
        {
            m_Minimum = Math.Round(range - s_DefaultRange, 3);
            m_Maximum = Math.Round(range + s_DefaultRange, 3);
            Range = m_Maximum - m_Minimum;
            SetNominalRange();
        }

        public override void ChangeLimits(double minimum, double maximum)
        {
            // Recomputing after the base call keeps NominalRange at the midpoint of the new
            // limits.
            base.ChangeLimits(minimum, maximum);
            SetNominalRange();
        }

        private void SetNominalRange()
        {
            this.NominalRange = Math.Round((this.m_Maximum + this.m_Minimum)/2, 3);
        }

        public int NumberOfBlocks
        {
            get { return m_Colours.Count; }
        }

        public int NumberOfDividers
        {
            // Six colours give five dividers, so the colour thresholds are 0, 0.2, 0.4, 0.6, 0.8
            // and 1.0.
            get { return NumberOfBlocks-1; }
        }


        public override Color GetColor(double value)
        {
            var scaledValue = (value - Minimum) / (Maximum - Minimum);
            // A NaN result, such as 0/0 when the limits are equal, is treated as the bottom of the
            // range.
            if (Double.IsNaN(scaledValue))
            {
                scaledValue = 0;
            }
            if (scaledValue <= 0.0) return m_Colours.First();
            if (scaledValue >= 1.0) return m_Colours.Last();

            // A scaled value of 0.5 first reaches the 0.6 threshold at index 3, which is green. A
            // scaled value of 0.1 reaches index 1, which is light grey.
            return m_Colours.Where((x, index) => (1f /(float) NumberOfDividers) * index >= scaledValue).First();
        }
    }
}
