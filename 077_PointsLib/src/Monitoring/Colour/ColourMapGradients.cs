/*
 * Maps values onto an evenly spaced gradient that runs from the first colour at Minimum to the
 * last colour at Maximum. Recalculate renders a 1 by 100 gradient with GetImage and stores the
 * colour of each row. GetColor converts a value to a percentage of the span and returns that row's
 * colour, or an end colour at or beyond the limits. The gradient depends only on the colour list,
 * so changing the limits needs no new lookup.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Drawing;
using PointsLib.ColourMaps;
using PointsLib.Rendering;
using System.Drawing.Drawing2D;

namespace PointsLib.Monitoring.Colour
{
    public class ColourMapGradients : ColourMap, IGradientColourMap
    {
        private const int s_ReferenceImageHeight = 100;
        private readonly Rectangle s_ReferenceImageSize = new Rectangle(0, 0, 1, s_ReferenceImageHeight);

        #region Colours

        private static readonly List<Color> s_DefaultColours = new List<Color>()
           {
               Color.FromArgb(191,0,255),
               Color.FromArgb(0,0,255),
               Color.FromArgb(15,91,236),
               Color.FromArgb(0,226,224),
               Color.FromArgb(0,255,0),
               Color.FromArgb(128,255,0),
               Color.FromArgb(255,255,0),
               Color.FromArgb(255,208,44),
               Color.FromArgb(255,72,25),
               Color.FromArgb(255,0,0),
           };



        /// <summary>
        /// Holds the caller's list as given; it must be set before Recalculate runs, because
        /// GetImage reads it.
        /// </summary>
        private List<Color> m_Colours;
        private List<Tuple<int, Color>> m_ReferenceColours;
        #endregion

        #region Properties
        public override PointsLib.ColourMaps.ColourMapTypes Type
        {
            get
            {
                return PointsLib.ColourMaps.ColourMapTypes.Gradients;
            }
        }
        public override CustomColourMapTypes AllowedCustomRangeType
        {
            get
            {
                return CustomColourMapTypes.MinMax;
            }
        }

        public override string DisplayName
        {
            get { return Localisation.UIStrings.GRADIENT; }
        }

        #endregion

        #region Constructors
        public ColourMapGradients()
        {
            // Sets no limits here, so any limits come from the base default constructor.
            m_Colours = s_DefaultColours;
            Recalculate();
        }
        public ColourMapGradients(double minimum, double maximum)
            : this(minimum, maximum, s_DefaultColours)
        {
        }

        public ColourMapGradients(double minimum, double maximum, List<Color> colours)
        {
            ChangeLimits(minimum, maximum);
            m_Colours = colours;
            // Recalculate runs only after m_Colours is assigned on the line above.
            Recalculate();
        }

        public ColourMapGradients(double range, List<Color> colours)
        {
            ChangeRange(range);
            m_Colours = colours;
            Recalculate();
        }

        public ColourMapGradients(double range)
            : this(range, s_DefaultColours)
        { }
        #endregion

        public override void ChangeLimits(double minimum, double maximum)
        {
            base.ChangeLimits(minimum, maximum);
            NominalRange = maximum;
        }
        /// <summary>
        /// Replaces the base behaviour rather than calling it: the range is rounded to three
        /// decimals and becomes the maximum, with zero as the minimum. For example, 2.34567 gives
        /// limits of 0 to 2.346.
        /// </summary>
        public override void ChangeRange(double range)
        {
            Range = Math.Round(range, 3);
            m_Minimum = 0;
            m_Maximum = Range;
            NominalRange = Range;
            CalculateMidPoint();
        }

        public override Color GetColor(double value)
        {
            // If Maximum equals Minimum, a value equal to them gives NaN, which is treated like a
            // low value.
            double percentLimit = ((value - Minimum) / (Maximum - Minimum));
            if (percentLimit <= 0 || double.IsNaN(percentLimit))
            {
                // With no neutral zone, low values return the first colour at once, without asking
                // IsInNeutralZone.
                if (m_NeutralZoneRange == 0)
                {
                    return m_Colours.First();
                }
            }

            if (IsInNeutralZone(value))
            {
                return s_NeutralColour;
            }
            else 
            {
                if (percentLimit <= 0 || double.IsNaN(percentLimit))
                {
                    return m_Colours.First();
                }
                if (percentLimit >= 1)
                {
                    return m_Colours.Last();
                }
                else
                {
                    // With limits 0 to 50, a value of 12.5 gives 0.25, which is row 25.
                    int position = (int)((percentLimit) * 100);
                    return m_ReferenceColours.SingleOrDefault(x => x.Item1 == position).Item2;
                }
            }
        }


        /// <summary>
        /// True when Maximum is one of Presets and the limits are symmetric about zero, for example
        /// -5 to 5.
        /// </summary>
        public override bool IsAPreset()
        {
            return (Presets.Contains(Maximum) && Minimum == Maximum * -1.0);
        }

        public Bitmap GetImage(int width, int height)
        {
            // At 90 degrees position 0 sits on the top row, so row 0 holds the first colour, which
            // matches the low-end check in GetColor.
            var brush = new LinearGradientBrush(new Rectangle(0, 0, width, height), Color.Black, Color.Black, 90f);
            var colourBlend = new ColorBlend();

            float[] relativeIntensities = new float[m_Colours.Count];
            Color[] colours = m_Colours.ToArray();

            for (int i = 0; i < m_Colours.Count; i++)
            {
                // The ten default colours give stops 0, 1/9, 2/9 and so on, up to 1.
                relativeIntensities[i] = i * (1f / (m_Colours.Count - 1));
            }
            relativeIntensities[relativeIntensities.Count() - 1] = 1.0f; //end point should hit very end of rectangle
            colourBlend.Positions = relativeIntensities;
            colourBlend.Colors = colours;

            brush.InterpolationColors = colourBlend;

            Bitmap outputImage = new Bitmap(width, height);
            using (Graphics graphics = Graphics.FromImage(outputImage))
            {
                graphics.FillRectangle(brush, new Rectangle(0, 0, width, height));
            }
            return outputImage;
        }

        protected override void Recalculate()
        {
            // Reads column 0 of each of the 100 rows into the lookup used by GetColor.
            Bitmap referenceImage = GetImage(s_ReferenceImageSize.Width, s_ReferenceImageSize.Height);
            m_ReferenceColours = new List<Tuple<int, Color>>();
            for (int y = 0; y < referenceImage.Height; y++)
            {
                m_ReferenceColours.Add(new Tuple<int, Color>(y, referenceImage.GetPixel(0, y)));
            }
        }
    }
}
