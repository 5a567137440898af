using System.Drawing;

namespace PointsLib.Monitoring.Colour
{
    // The legend image of ColourMapPPL (its colours are in ColourMapPPL.cs).
    public partial class ColourMapPPL
    {
        /// <summary>
        /// Draws the scale from +Maximum in the top row to -Maximum in the bottom row, each row in
        /// the colour GetColor gives its value.
        /// </summary>
        public Bitmap GetImage(int width, int height)
        {
            Bitmap outputImage = new Bitmap(width, height);
            using (Graphics graphics = Graphics.FromImage(outputImage))
            {
                for (int y = 0; y < height; y++)
                {
                    double value = height > 1 ? Maximum - 2.0 * Maximum * y / (height - 1) : Maximum;
                    using (var pen = new Pen(GetColor(value)))
                    {
                        graphics.DrawLine(pen, 0, y, width - 1, y);
                    }
                }
            }
            return outputImage;
        }
    }
}
