/*
 * Base class for colour maps that turn a value into a colour over a limit range, with a neutral
 * zone centred on zero. Limits are set either as a minimum and maximum or as a symmetric
 * half-range; both paths set Range and NominalRange and then Midpoint, in that order. Subclasses
 * supply GetColor and IsAPreset and can override the type, display name, presets, neutral colour
 * and allowed custom range kind.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Drawing;
using System.ComponentModel;
using PointsLib.ColourMaps;

namespace PointsLib.Rendering
{
  public abstract class ColourMap : IColourMap, INotifyPropertyChanged
    {
        public double Midpoint { get; protected set; }
        public double Range { get; protected set; }
        public double NominalRange { get; protected set; }

        /// <summary>
        /// The neutral zone half-width starts at zero, so IsInNeutralZone is false for every value
        /// until SetNeutralZone is called.
        /// </summary>
        protected double m_NeutralZoneRange = 0;

        protected double m_Minimum;
        protected double m_Maximum;
        public double Maximum => m_Maximum;
        public double Minimum => m_Minimum;

        public double NeutralZone => m_NeutralZoneRange;

        protected readonly Color s_NeutralColour = Color.SlateGray;

        protected const int s_RangeDecimalPlaces = 3;

        public virtual Color NeutralZoneColour => s_NeutralColour;

        public virtual CustomColourMapTypes AllowedCustomRangeType => CustomColourMapTypes.None;

        /// <summary>
        /// A new list is built on each read, so changing a returned list does not affect later
        /// reads.
        /// </summary>
        public virtual List<double> Presets => new List<double> { 0.1, 0.2, 0.3 };

        /// <summary>
        /// There is no setter, so the base class returns the enum's default value unless a subclass
        /// overrides it; the factory copy methods read this value.
        /// </summary>
        public virtual ColourMapTypes Type { get; }

        public virtual string DisplayName
        {
            get { return null; }
        }

        public ColourMap()
        {
        }

        public ColourMap(double minimum, double maximum)
        {
            ChangeLimits(minimum, maximum);
        }

        public ColourMap(double range)
        {
            ChangeRange(range);
        }

        protected void CalculateMidPoint()
        {
            // This needs Range and m_Minimum to be set first. Example: limits -0.2 and 0.6 give
            // Range 0.8 and a Midpoint of 0.4 + (-0.2) = 0.2.
            Midpoint = (Range / 2) + m_Minimum;
        }

        public virtual void ChangeLimits(double minimum, double maximum)
        {
            // Both limits are rounded to three places before Range is taken, so Range is the
            // difference of the rounded limits.
            m_Minimum = Math.Round(minimum, s_RangeDecimalPlaces);
            m_Maximum = Math.Round(maximum, s_RangeDecimalPlaces);
            this.Range = m_Maximum - m_Minimum;
            NominalRange = Range;
            CalculateMidPoint();
        }

        public virtual void ChangeRange(double range)
        {
            // Only Range is rounded; the limits take range as passed. Example: a range of 0.25
            // gives limits -0.25 and 0.25, Range 0.5 and Midpoint 0.
            Range = Math.Round(range, s_RangeDecimalPlaces) * 2;
            m_Minimum = -range;
            m_Maximum = range;
            NominalRange = Range;
            CalculateMidPoint();
        }

        public virtual void SetNeutralZone(double range)
        {
            // The zone is a half-width around zero and is not reset by ChangeLimits or
            // ChangeRange.
            m_NeutralZoneRange = range;
        }

        public bool IsInNeutralZone(double value)
        {
            // Strict comparison on the magnitude, so a value equal to the zone width is outside
            // it.
            return Math.Abs(value) < m_NeutralZoneRange;
        }

        public abstract Color GetColor(double value);

        public abstract bool IsAPreset();

        public static Color HSVtoRGB(double hue, double saturation, double value)
        {
            // Hue is mapped onto red, green and blue curves, each clamped to 0 to 1. Example: hue
            // 0 gives r = cos 0 = 1, g = 0, and b clamped from about -1.73 to 0, which is pure
            // red; hue 1 gives cyan.
            if (hue <= 1)
            {
                double r = Math.Min(Math.Max(Math.Cos(hue * 4 / 3 * Math.PI), 0), 1);
                double g = Math.Min(Math.Max(2 * Math.Sin(hue * 3 / 4 * Math.PI), 0), 1);
                double b = Math.Min(Math.Max(2 * Math.Sin((hue * 3 / 4 * Math.PI) - Math.PI / 3), 0), 1);

                return Color.FromArgb((int)(r * 255), (int)(g * 255), (int)(b * 255));
            }
            // Any hue above 1 gives black.
            return Color.Black;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void Recalculate()
        {
        }
    }
}
