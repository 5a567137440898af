/*
 * Colours shotcrete thickness against a target. ChangeRange sets the limits from 0 to twice the
 * target and builds step thresholds. GetColor returns the neutral colour inside the neutral zone,
 * the first colour at or below Minimum, the last colour at or above Maximum, and otherwise the
 * colour of the highest step the value has reached.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Drawing;
using System.ComponentModel;
using PointsLib.Rendering;

namespace PointsLib.Monitoring.Colour
{
    public class ColourMapShotcreteThickness : ColourMapBlockedCustom, IBlockColourMap
    {
        private List<double> m_Steps;
        private List<Color> m_Colours;
        private double m_TargetThickness;

        #region Properties
        public override PointsLib.ColourMaps.ColourMapTypes Type
        {
            get
            {
                return PointsLib.ColourMaps.ColourMapTypes.ShotcreteThickness;
            }
        }

        public override ColourMaps.CustomColourMapTypes AllowedCustomRangeType
        {
            get
            {
                return ColourMaps.CustomColourMapTypes.Range;
            }
        }

        public List<Color> Colours
        {
            get { return m_Colours; }
        }

        public List<double> Steps
        {
            get { return m_Steps; }
        }

        public override string DisplayName
        {
            get
            {
                return Localisation.UIStrings.SHOTCRETE_THICKNESS;
            }
        }
        #endregion

        private readonly List<Color> s_DefaultColours = new List<Color>()
           {
               Color.Red,
               Color.Green,
               Color.Blue,
           };

        /// <summary>
        /// Leaves the steps and limits unset until ChangeRange or ChangeLimits runs.
        /// </summary>
        public ColourMapShotcreteThickness() : base()
        {
            m_Colours = s_DefaultColours;
            m_NeutralZoneRange = 0;
        }

        public ColourMapShotcreteThickness(double targetThickness) : base()
        {
            m_Colours = s_DefaultColours;
            m_NeutralZoneRange = 0;
            ChangeRange(targetThickness);
        }

        private void DefineSteps(double range)
        {
            // With a target of 0.05 the steps are 0, 0.05, 0.075 and 0.1. With a target of 0.1 the
            // third step is capped at 0.13. Values below Maximum never reach the fourth step, so
            // three colours are enough.
            m_Steps = new List<double>()
            {
                0,
                range,
                Math.Min(range * 1.5, range + 0.03),
                range*2
            };

            m_Maximum = range * 2;
            m_Minimum = 0;
        }

        public override void ChangeRange(double range)
        {
            DefineSteps(range);
            m_TargetThickness = range;
            SetNominalRange();
            Midpoint = m_TargetThickness;
        }


        /// <summary>
        /// Ignores the minimum and uses half the maximum as the target, so 0.2 gives a target of
        /// 0.1.
        /// </summary>
        public override void ChangeLimits(double minimum, double maximum)
        {
            ChangeRange(maximum / 2.0);
        }

        private void SetNominalRange()
        {
            NominalRange = Math.Round(m_TargetThickness, 3);
        }

        public override Color GetColor(double value)
        {
            // Values at or below zero that lie outside the neutral zone take the first colour.
            if (value <= Minimum && !IsInNeutralZone(value))
            {
                return m_Colours.First();
            }
            if (IsInNeutralZone(value))
            {
                return s_NeutralColour;
            }
            else if (value >= Maximum)
            {
                return m_Colours.Last();
            }
            else
            {
                // Picks the highest step the value has reached; values below Minimum were taken
                // above.
                var lastPassedStep = Steps.IndexOf(Steps.Last(x => value >= x));
                // With a target of 0.05, a value of 0.06 has last reached the step 0.05, which is
                // index 1, so it takes the second colour.
                return m_Colours[lastPassedStep];
            }


        }
    }


}
