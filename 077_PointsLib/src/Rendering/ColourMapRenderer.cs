/*
 * Draws a vertical legend for a colour map: the scale name at the top right, a colour bar in the
 * right half, and value labels right-aligned against the bar's left edge. DrawBitmap chooses one
 * of three layouts by testing the map's interface: gradient first, then block with overflow, then
 * plain block. A map that matches none is not drawn. Changing Width or Height marks the image
 * stale, and the Bitmap getter then makes a new bitmap and Graphics and redraws. Only the overflow
 * layout marks the image valid again, so the other two layouts redraw on every read. Height
 * depends on the colour map's Range, so the map must be assigned before Height.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Collections.Generic;
using System.Drawing.Text;
using System.Linq;

namespace PointsLib.Rendering
{
    public class ColourMapRenderer : BitmapRenderer
    {
        private IColourMap m_ColourMap;
        /// <summary>
        /// Height is rounded down to a multiple of this, with a floor of one step.
        /// </summary>
        private const int DIVISOR_SIZE = 50;
        /// <summary>
        /// Pixel gap added below the font-sized title band before the bar starts.
        /// </summary>
        private const int s_StartOffset = 20;
        /// <summary>
        /// Fraction of the height used by the colour bar in the block and gradient layouts.
        /// </summary>
        private const double s_Scalar = 0.925;
        private string m_ScaleName;
        private double m_Scale;
        /// <summary>
        /// False until a render marks the image drawn. Width and Height setters clear it.
        /// </summary>
        private bool m_IsBitmapValid;
        private Color m_textColour;
        private Brush m_TextBrush;

        /// <summary>
        /// Write-only, so the brush is rebuilt here and is the only thing later drawing reads.
        /// </summary>
        public Color TextColor
        {
            set
            {
                this.m_textColour = value;
                this.m_TextBrush = new SolidBrush(this.m_textColour);
            }
        }

        public override Bitmap Bitmap
        {
            get
            {
                // A stale image gets a fresh bitmap at the current size, so earlier drawing does
                // not show through.
                if (!this.m_IsBitmapValid)
                {
                    base.Bitmap = new Bitmap(this.Width, this.Height);
                    this.Graphics = Graphics.FromImage(base.Bitmap);
                    this.DrawBitmap();
                }
                return base.Bitmap;
            }
            protected set
            {
                base.Bitmap = value;
            }
        }

        public override Int32 Height
        {
            get => base.Height;
            set
            {
                // Integer division rounds down. For example, 237 gives 200 and 30 gives 50.
                // ScalingY is then pixels per colour-map unit, which reads m_ColourMap, so the map
                // must already be set.
                base.Height = Math.Max(value / DIVISOR_SIZE * DIVISOR_SIZE, DIVISOR_SIZE);
                this.ScalingY = (double)base.Height / this.m_ColourMap.Range;
                this.m_IsBitmapValid = false;
            }
        }

        private float ColourMapHeight
        {
            get
            {
                // For example, a Height of 200 gives 185 pixels of bar.
                return (float)this.Height * (float)s_Scalar;
            }
        }

        public override Int32 Width
        {
            get => base.Width;
            set
            {
                base.Width = value;
                this.ScalingX = 1;
                this.m_IsBitmapValid = false;
            }
        }

        /// <summary>
        /// Labels drawn between the minimum and maximum in the gradient layout, so the default
        /// gives 9 labels.
        /// </summary>
        public int NumberOfIntermediateLabels { get; set; } = 7;

        public ColourMapRenderer(IColourMap colourMap, Int32 width, Int32 height, double scaleFactor, string scaleName, Color textColour)
        {
            if (colourMap == null) { throw new ArgumentNullException("colourMap"); }
            if (width <= 0) { throw new ArgumentException("width"); }
            if (height <= 0) { throw new ArgumentException("height"); }
            this.m_textColour = textColour;
            this.m_TextBrush = new SolidBrush(this.m_textColour);
            // The map is stored before Width and Height are set, because the Height setter divides
            // by its Range.
            this.m_ColourMap = colourMap;
            this.m_ScaleName = scaleName;
            this.m_Scale = scaleFactor;
            this.m_IsBitmapValid = false;
            this.Width = width;
            this.Height = height;
            // The Height setter may have changed the requested height, so the bitmap is sized from
            // the property values.
            this.Bitmap = new Bitmap(this.Width, this.Height);
            this.Graphics = Graphics.FromImage(this.Bitmap);
            this.Format = ImageFormat.Gif;
        }

        public void Save(string filename)
        {
            // Draws onto the current bitmap first. If it is stale, the Bitmap getter then replaces
            // it and draws again before saving.
            this.DrawBitmap();
            this.Bitmap.Save(filename);
        }

        private void DrawBitmap()
        {
            if (this.m_ColourMap is IGradientColourMap)
            {
                this.Render((IGradientColourMap)this.m_ColourMap);
            }
            else if (this.m_ColourMap is IBlockColourMapWithOverflow)
            {
                this.Render((IBlockColourMapWithOverflow)this.m_ColourMap);
            }
            else if (this.m_ColourMap is IBlockColourMap)
            {
                this.Render((IBlockColourMap)this.m_ColourMap);
            }
        }

        private void Render(IBlockColourMap colourMap)
        {
            var font_size = this.SetupStandardFontSize();
            float start_point = font_size + s_StartOffset;
            // Block i runs from step i up to step i+1, with pixel heights measured from zero
            // against Maximum. The last step pairs with ElementAtOrDefault's 0, so its block has
            // no next step and is removed below. For example, Maximum 10, a bar of 185 pixels and
            // steps [0,5,10] give two blocks of 92.5 pixels, the lower one topped at 92.5 pixels
            // from the bar's top.
            var blocks = colourMap.Steps
                .Select((step, index) => new RectangleF(this.Width / 2, (float)(start_point + this.ColourMapHeight - this.BlockHeightInPixels(colourMap, colourMap.Steps.ElementAtOrDefault(index + 1))), this.Width / 2, (float)this.BlockHeightInPixels(colourMap, colourMap.Steps.ElementAtOrDefault(index + 1) - step)))
                .ToList();
            //Offset the final step 
            blocks.RemoveAt(blocks.Count - 1);

            for (Int32 i = 0; i < blocks.Count; i++)
            {
                // Colours are indexed by block, so Colours needs at least Steps.Count - 1 entries.
                this.Graphics.FillRectangle(new SolidBrush(colourMap.Colours[i]), blocks[i]);
            }

            // The neutral band starts at the +NeutralZone level and extends down by twice
            // NeutralZone.
            var neutralZoneY = start_point + this.ColourMapHeight - (float)(colourMap.NeutralZone / colourMap.Maximum) * this.ColourMapHeight;
            var neutralZoneBlockHeight = this.BlockHeightInPixels(colourMap, colourMap.NeutralZone * 2);
            // A band that would run past the bar is cut to end at the bar's bottom. For example,
            // Maximum 10, NeutralZone 1 and a 185-pixel bar give a start 166.5 pixels down and a
            // height of 37, which is cut to 18.5.
            if (neutralZoneY + neutralZoneBlockHeight > this.ColourMapHeight) { neutralZoneBlockHeight = this.ColourMapHeight - neutralZoneY + start_point; }
            
            this.Graphics.FillRectangle(new SolidBrush(colourMap.NeutralZoneColour), new RectangleF(this.Width / 2f, neutralZoneY, this.Width / 2f, neutralZoneBlockHeight));

            // Each block's top gives the border above that step. The first block's bottom is put
            // in front for the lowest step, so the list has one entry per step, for example [185,
            // 92.5, 0].
            List<float> border_height_values = blocks.Select(x => x.Top - start_point).ToList();
            border_height_values.Insert(0, blocks.First().Bottom - start_point);

            Pen white_pen = new Pen(Color.White);
            Font standard_font = this.SetupStandardFont(font_size);
            Font scale_name_font = this.SetupScaleNameFont(font_size, this.m_ScaleName);

            StringFormat string_alignment = this.SetupStringFormat();

            // With Far alignment at x = Width, the name ends at the bitmap's right edge, at the
            // top.
            this.Graphics.DrawString(this.m_ScaleName, scale_name_font, this.m_TextBrush, this.Width, 0, string_alignment);

            for (var i = 0; i < colourMap.Steps.Count; i++)
            {
                 // Labels are raised by 0.85 of the font size so that the text sits around its
                 // border line. Values are multiplied by m_Scale and shown with at most two
                 // decimals.
                 this.Graphics.DrawString((colourMap.Steps[i] * this.m_Scale).ToString("0.##"), standard_font, m_TextBrush, this.Width / 2, start_point + border_height_values[i] - (float)(font_size * 0.85), string_alignment);
            }
        }

        private float BlockHeightInPixels(IBlockColourMap colourMap, double range)
        {
            // For example, a range of 5 with Maximum 10 on a 185-pixel bar gives 92.5 pixels.
            return (float)(range / colourMap.Maximum) * this.ColourMapHeight;
        }

        private void Render(IGradientColourMap cmap)
        {
            var numberOfLabels = 2 + NumberOfIntermediateLabels; ;
            // For example, Range 80 and 9 labels give a gap of 10 between labels.
            var labelGap = cmap.Range / (numberOfLabels - 1);
            var scaledLabelGap = labelGap * this.m_Scale;
            var font_size = this.SetupStandardFontSize();
            float start_point = font_size + s_StartOffset;
            var minimumDouble = this.m_ColourMap.Minimum;
            var heightMultiplier = (double)cmap.Range / this.ColourMapHeight;
            // One-pixel-high strips stacked from the bar's bottom upward. The cast truncates the
            // bar height, and the top strip is removed below.
            var rectangles = Enumerable.Range(0, (int)this.ColourMapHeight)
                .Select((pixelNumber, index) => new RectangleF(this.Width / 2, start_point + this.ColourMapHeight - index - 1, (float)(this.Width / 2), 1))
                .ToList();
            rectangles.RemoveAt(rectangles.Count - 1);
            
            for(int i = 0; i < rectangles.Count(); i++)
            {
                // Strip i takes the colour at Minimum + i * Range / bar height, so the colour
                // rises from Minimum at the bottom.
                this.Graphics.FillRectangle(
                    new SolidBrush(this.m_ColourMap.GetColor((i * heightMultiplier) + minimumDouble)),
                    rectangles[i]);
            }

            Pen white_pen = new Pen(Color.White);
            var standard_font = this.SetupStandardFont(font_size);
            var scalename_font = this.SetupScaleNameFont(font_size, this.m_ScaleName);
            var string_alignment = this.SetupStringFormat();
            // Reversed so that the first value taken is the maximum, which pairs with height 0 at
            // the top. For example, Minimum 0, Range 80 and scale 1 give 80, 70, …, 0 at evenly
            // spaced heights down to the bar's bottom.
            Queue<Double> values = new Queue<double>(Enumerable.Range(0, numberOfLabels).Select(x => cmap.Minimum * this.m_Scale + x * scaledLabelGap).Reverse());

            Queue<Double> height_values = new Queue<double>(Enumerable.Range(0, numberOfLabels).Select(x => (double)x * (this.ColourMapHeight / (numberOfLabels - 1))));
            this.Graphics.DrawString(this.m_ScaleName, scalename_font, this.m_TextBrush, this.Width, 0, string_alignment);
            for (int i = 0; i < numberOfLabels; i++)
            {
                this.Graphics.DrawString(values.Dequeue().ToString("0"), standard_font, this.m_TextBrush,  this.Width / 2, start_point + (float)height_values.Dequeue() - (float)(font_size * 0.85), string_alignment);
            }
        }

        private void Render(IBlockColourMapWithOverflow cmap)
        {
            //We take 2 from NumberOfBlocks since it contains two overflow values, one for the start and one for the end
            var numberOfBlocks = cmap.NumberOfBlocks - 2;
            var blockSize = cmap.Range / numberOfBlocks;
            // This layout uses Height minus 40 pixels, not ColourMapHeight.
            var image_height = this.Height - 40;
            // One colour is taken per block, so Colours needs at least NumberOfBlocks entries, or
            // Dequeue throws InvalidOperationException.
            Queue<Color> colours = new Queue<Color>(cmap.Colours);
            Queue<Double> values = new Queue<double>(Enumerable.Range(0, cmap.NumberOfDividers).Select(x => (cmap.Minimum + x * blockSize) * this.m_Scale));
            var font_size = this.SetupStandardFontSize();
            var string_alignment = this.SetupStringFormat();

            Font scalename_font = this.SetupScaleNameFont(font_size, this.m_ScaleName);

            
            this.Graphics.DrawString(this.m_ScaleName, scalename_font, this.m_TextBrush, this.Width, 0, string_alignment);

            Font standard_font = this.SetupStandardFont(font_size);

            var start_point = font_size + s_StartOffset;

            // Block ends are spread evenly down the image. For example, NumberOfBlocks 6 over 160
            // pixels gives 26.67, 53.33, 80, … 160, each truncated when drawn.
            foreach (var block_end in Enumerable.Range(1, cmap.NumberOfBlocks).Select(x => (double)x * image_height / cmap.NumberOfBlocks))
            {
                var block_end_int = (int)block_end;
                this.Graphics.FillRectangle(new SolidBrush(colours.Dequeue()), this.Width / 2, start_point, this.Width, block_end_int - start_point);
                if (values.Count > 0)
                {
                    // Divider labels go just below each block's end, rounded to two decimals,
                    // until all NumberOfDividers values are used.
                    this.Graphics.DrawString(Math.Round(values.Dequeue(), 2).ToString(), standard_font, this.m_TextBrush, this.Width / 2, block_end_int + font_size, string_alignment);
                }

                // The next block starts below this block's label plus the offset, which leaves a
                // labelled gap between blocks.
                start_point = block_end_int + font_size + s_StartOffset;
            }

            this.m_IsBitmapValid = true;
        }

        private StringFormat SetupStringFormat()
        {
            var string_alignment = new StringFormat();
            // Near line alignment makes y the top of the text, and Far makes x the text's right
            // end.
            string_alignment.LineAlignment = StringAlignment.Near;
            string_alignment.Alignment = StringAlignment.Far;

            // This sets the shared Graphics to draw text without anti-aliasing for all later
            // drawing, not only for this format.
            this.Graphics.TextRenderingHint = TextRenderingHint.SingleBitPerPixel;

            return string_alignment;
        }

        private Font SetupScaleNameFont(int fontSize, string scaleName)
        {
            Font standard_font;
            var fontSizeValue = fontSize;
            standard_font = this.SetupStandardFont(fontSize);
            var sizeF = this.Graphics.MeasureString(scaleName, standard_font);

            //Decrement the font size until the string fits into the width
            while (sizeF.Width > this.Width && fontSizeValue > 1)
            {
                standard_font = this.SetupStandardFont(--fontSizeValue);
                sizeF = Graphics.MeasureString(scaleName, standard_font);
            }

            return standard_font;
        }

        private Font SetupStandardFont(int fontSize) => new Font("Calibri", fontSize, FontStyle.Bold, GraphicsUnit.Point);

        /// <summary>
        /// Scales inversely with vertical DPI. For example, 96 DPI gives 22 after truncating 22.5.
        /// </summary>
        private int SetupStandardFontSize() => (Int32)(2160.0f / this.Graphics.DpiY);
    }
}
