using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;

namespace GarviTor.WPF
{
    /// <summary>
    /// Drawing helpers for canvases.
    /// </summary>
    public static class CanvasUtilities
    {
        /// <summary>
        /// Draws an upright cross of the given total length centred on point, offset by the canvas margins.
        /// </summary>
        public static void AddCrossToCanvas(Canvas canvas, Point point, double crossLength, Brush colour,
            double thickness, double marginX, double marginY)
        {
            var centreX = point.X + marginX;
            var centreY = point.Y + marginY;
            var half = crossLength / 2;
            canvas.Children.Add(new Line
            {
                X1 = centreX - half, Y1 = centreY, X2 = centreX + half, Y2 = centreY,
                Stroke = colour, StrokeThickness = thickness
            });
            canvas.Children.Add(new Line
            {
                X1 = centreX, Y1 = centreY - half, X2 = centreX, Y2 = centreY + half,
                Stroke = colour, StrokeThickness = thickness
            });
        }
    }
}
