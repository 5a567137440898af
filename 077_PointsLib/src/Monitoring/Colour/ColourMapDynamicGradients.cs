/*
 * Maps values onto a gradient with positive colours above zero and negative colours below it, and
 * splits the bar at zero when the limits straddle it. ChangeLimits and ChangeRange set the limits,
 * choose a scale type from their signs, then call Recalculate, which renders a 1 by 100 gradient
 * through GetImage and stores each row's colour. GetColor turns a value into a percentage of the
 * span and looks up the stored row. GetImage also fills the colour list that GetColor uses for
 * out-of-range values, so Recalculate must run before GetColor.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using PointsLib.Rendering;

namespace PointsLib.Monitoring.Colour
{
    public class ColourMapDynamicGradients : ColourMap, IGradientColourMap
    {
        private const int s_ReferenceImageHeight = 100;
        /// <summary>
        /// One pixel wide and 100 rows tall, so each row stands for one percent of the span between
        /// Minimum and Maximum.
        /// </summary>
        private readonly Rectangle s_ReferenceImageSize = new Rectangle(0, 0, 1, s_ReferenceImageHeight);


        #region Colours

        private static readonly List<Color> s_DefaultPositiveColours = new List<Color>()
           {
               Color.FromArgb(210,22,20),
               Color.FromArgb(244,104,0),
               Color.FromArgb(226,222,13),
               Color.FromArgb(86,230,11),
               Color.FromArgb(19,223,12),

           };
        private static readonly List<Color> s_DefaultNegativeColours = new List<Color>()
           {
               Color.FromArgb(47,131,201),
               Color.FromArgb(34,9,208),
               Color.FromArgb(108,2,102),
               Color.FromArgb(141,7,126),
               Color.FromArgb(255,00,255),
           };

        private enum ScaleType
        {
            PositiveOnly,
            NegativeOnly,
            Split
        }

        /// <summary>
        /// Defaults to PositiveOnly, the enum's first value; only CalculateScaleType changes it,
        /// and the constructors here do not call it themselves.
        /// </summary>
        private ScaleType m_CurrentScaleType;
        private double m_PositiveRange, m_NegativeRange;
        #endregion

        #region Properties
        public override PointsLib.ColourMaps.ColourMapTypes Type
        {
            get
            {
                return PointsLib.ColourMaps.ColourMapTypes.DynamicGradients;
            }
        }
        /// <summary>
        /// m_AllColours is filled by GetImage in blend order and read by GetColor for values beyond
        /// the limits.
        /// </summary>
        private List<Color> m_PositiveColours = s_DefaultPositiveColours, m_NegativeColours = s_DefaultNegativeColours, m_AllColours;
        private List<Tuple<int, Color>> m_ReferenceColours;
        public override ColourMaps.CustomColourMapTypes AllowedCustomRangeType
        {
            get
            {
                return ColourMaps.CustomColourMapTypes.MinMax;
            }
        }
        public override string DisplayName
        {
            get
            {
                return Localisation.UIStrings.DYNAMIC_GRADIENT;
            }
        }
        #endregion

        #region Constructors
        public ColourMapDynamicGradients()
        {
            m_PositiveColours = s_DefaultPositiveColours;
            m_NegativeColours = s_DefaultNegativeColours;
            Recalculate();
        }

        public ColourMapDynamicGradients(double minimum, double maximum)
            : base(minimum, maximum)
        {
            m_PositiveColours = s_DefaultPositiveColours;
            m_NegativeColours = s_DefaultNegativeColours;
            Recalculate();
        }

        public ColourMapDynamicGradients(double range, List<Color> positiveColours, List<Color> negativeColours)
            : base(range)
        {
            m_PositiveColours = positiveColours;
            m_NegativeColours = negativeColours;
            Recalculate();
        }

        public ColourMapDynamicGradients(double range)
            : this(range, s_DefaultPositiveColours, s_DefaultNegativeColours)
        { }
        #endregion

        /// <summary>
        /// CalculateScaleType must run before Recalculate, because GetImage reads the scale type
        /// and the split ranges.
        /// </summary>
        public override void ChangeLimits(double minimum, double maximum)
        {
            base.ChangeLimits(minimum, maximum);
            NominalRange = maximum;
            CalculateScaleType();
            Recalculate();
        }
        public override void ChangeRange(double range)
        {
            base.ChangeRange(range);
            NominalRange = range;
            CalculateScaleType();
            Recalculate();
        }

        private void CalculateScaleType()
        {
            // Zero counts as positive, so limits of 0 to 0 give PositiveOnly. Limits of -10 to 30
            // give Split, with a negative range of 10 and a positive range of 30.
            if (Minimum >= 0.0)
            {
                m_CurrentScaleType = ScaleType.PositiveOnly;
            }
            else if (Maximum <= 0.0)
            {
                m_CurrentScaleType = ScaleType.NegativeOnly;
            }
            else
            {
                m_CurrentScaleType = ScaleType.Split;
                m_NegativeRange = Math.Abs(Minimum);
                m_PositiveRange = Maximum;
            }
        }

        public override Color GetColor(double value)
        {
            if (IsInNeutralZone(value))
            {
                return s_NeutralColour;
            }
            else
            {
                // When Maximum equals Minimum this is NaN for a value equal to them and an
                // infinity otherwise, and the checks below send both cases to an end colour.
                double percentLimit = ((value - Minimum) / (Maximum - Minimum));
                if (percentLimit <= 0 || double.IsNaN(percentLimit))
                {
                    // Low values take the last colour in blend order, which is the negative end in
                    // Split mode and row 0 of the flipped reference image.
                    return m_AllColours.Last();
                }
                if (percentLimit >= 1)
                {
                    return m_AllColours.First();
                }

                // A percentage strictly between 0 and 1 truncates to a row from 0 to 99. With
                // limits -10 to 30, a value of 5 gives 0.375, which is row 37.
                int position = (int)((percentLimit) * 100);
                return m_ReferenceColours.SingleOrDefault(x => x.Item1 == position).Item2;
            }

        }

        public override bool IsAPreset()
        {
            return (Presets.Contains(Maximum) && Minimum == Maximum * -1.0);
        }

        public Bitmap GetImage(int width, int height)
        {
            // At 90 degrees the gradient runs downward from the top edge, so blend position 0
            // lands on row 0 before the flip below.
            var brush = new LinearGradientBrush(new Rectangle(0, 0, width, height), Color.Black, Color.Black, 90f);
            var colourBlend = new ColorBlend();

            var colourArray = new List<Color>();
            var positions = new List<float>();
            
            switch (m_CurrentScaleType)
            {
                case ScaleType.PositiveOnly:
                    colourArray = m_PositiveColours.Select(x => x).ToList();
                    positions = colourArray.Select((x, index) => index * (1f / (colourArray.Count - 1))).ToList();
                    break;
                case ScaleType.NegativeOnly:
                    colourArray = m_NegativeColours.Select(x => x).ToList();
                    positions = colourArray.Select((x, index) => index * (1f / (colourArray.Count - 1))).ToList();
                    break;
                case ScaleType.Split:
                    // Gives the positive colours their share of the bar. Limits of -10 to 30 give
                    // 0.75, so five positive stops run 0 to 0.75 and five negative stops run 0.75
                    // to 1 in steps of 0.0625.
                    var positiveRatio = m_PositiveRange / (m_NegativeRange + m_PositiveRange);
                    var positivePositions = m_PositiveColours.Select((x, index) => (float)(index * (1f / (m_PositiveColours.Count - 1)) * positiveRatio)).ToList();
                    // ToList runs here, so the negative stops start from the last positive stop
                    // before that stop is scaled below.
                    var negativePositions = m_NegativeColours.Select((x, index) => positivePositions.Last() + (float)(index * (1f / (m_NegativeColours.Count - 1)) * (1 - positiveRatio))).ToList();

                    //testing that 0 is in the centre but can also prove very weird colours where 0 is off
                    positivePositions[positivePositions.Count - 1] *= 0.915f;
                    // With a ratio of 0.75 the two boundary stops move to 0.68625 and 0.76875,
                    // leaving a wider span where the last positive and first negative colours
                    // blend.
                    negativePositions[0] *= 1.025f;
                    // positions refers to the same list as positivePositions, so AddRange extends
                    // that list in place.
                    positions = positivePositions;
                    positions.AddRange(negativePositions);

                    // Copying first means AddRange does not grow m_PositiveColours or the shared
                    // default list.
                    colourArray = m_PositiveColours.Select(x => x).ToList();
                    colourArray.AddRange(m_NegativeColours);
                    break;
            }

            m_AllColours = colourArray;
          
            positions[positions.Count() - 1] = 1.0f; //end point should hit very end of rectangle
            colourBlend.Positions = positions.ToArray();
            colourBlend.Colors = colourArray.ToArray();

            brush.InterpolationColors = colourBlend;

            Bitmap outputImage = new Bitmap(width, height);
            using (Graphics graphics = Graphics.FromImage(outputImage))
            {
                graphics.FillRectangle(brush, new Rectangle(0, 0, width, height));
            }
            // The vertical flip puts the first colour in the highest-numbered rows, where the high
            // percentages of GetColor look, and the last colour at row 0.
            outputImage.RotateFlip(RotateFlipType.RotateNoneFlipY);
            return outputImage;
        }

       
        protected override void Recalculate()
        {
            // Reads column 0 of every row into the lookup used by GetColor.
            Bitmap referenceImage = GetImage(s_ReferenceImageSize.Width, s_ReferenceImageSize.Height);
            m_ReferenceColours = new List<Tuple<int, Color>>();
            for (int y = 0; y < referenceImage.Height; y++)
            {
                m_ReferenceColours.Add(new Tuple<int, Color>(y, referenceImage.GetPixel(0, y)));
            }
        }
    }
}
