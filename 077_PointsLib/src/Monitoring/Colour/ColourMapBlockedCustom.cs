/*
 * Abstract blocked colour map that takes its colour and step lists from the caller and splits the
 * Minimum to Maximum span into bands, one colour per band. Preset checks compare values in metres
 * against one static list shared by all instances.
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
    public abstract class ColourMapBlockedCustom : ColourMap, IBlockColourMap
    {
        private List<double> m_Steps;
        private static List<double> m_Presets = new List<double> {0.05, 0.075,  0.1, 0.3};
        private List<Color> m_Colours;
        public override ColourMapTypes Type
        { get { return ColourMapTypes.Blocked;} }

        public List<Color> Colours
        {
            get { return m_Colours; }
        }

        public List<double> Steps
        {
            get { return m_Steps; }
        }

        public override List<double> Presets { get { return m_Presets; } }

        /// <summary>
        /// The argument is in millimetres and is converted to metres before the comparison, so 75
        /// matches the 0.075 preset.
        /// </summary>
        public static bool IsAPreset(double rangeInMM)
        {
            double presetInM = rangeInMM / 1000;
            return m_Presets.Contains(presetInM);
        }

        public override bool IsAPreset()
        {
            // The midpoint of the limits is rounded to three places before matching, so limits
            // 0.05 and 0.15 give 0.1, which is a preset.
            return this.Presets.Contains(Math.Round((Maximum + Minimum)/2, 3));
        }
        public override string DisplayName
        {
            get
            {
                return "Blocked";
            }
        }

        /// <summary>
        /// Both lists stay null here, so the count properties and GetColor need the other
        /// constructor.
        /// </summary>
        public ColourMapBlockedCustom()
        {
        }


        public ColourMapBlockedCustom(List<Color> colours, List<double> steps)
        {
            m_Colours = colours;
            m_Steps = steps;
        }

        private void SetNominalRange()
        {
            this.NominalRange = Math.Round(this.m_Minimum, 3);
        }


        public int NumberOfBlocks
        {
            get { return m_Colours.Count; }
        }

        public int NumberOfDividers
        {
            get { return m_Steps.Count; }
        }
        
        public override Color GetColor(double value)
        {
            var scaledValue = (value - Minimum) / (Maximum - Minimum);
            // The negated test also sends NaN to the first colour, as when Maximum equals Minimum
            // and the division is 0/0.
            if (!(scaledValue > 0.0)) return m_Colours.First();
            if (scaledValue >= 1.0) return m_Colours.Last();

            // Picks the first colour whose index divided by the divider count reaches the scaled
            // value. With three steps and a scaled value of 0.5, the thresholds are 0, 0.333 and
            // 0.667, so colour 2 is chosen.
            return m_Colours.Where((x, index) => (1f / (float)NumberOfDividers) * index >= scaledValue).First();
        }
    }
}
