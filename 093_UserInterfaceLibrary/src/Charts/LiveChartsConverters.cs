/*
 * Renders a LiveCharts Cartesian chart off screen and returns it as a GDI+ Bitmap decoded from an
 * in-memory PNG.
 */
using System.Drawing;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using LiveCharts.Wpf;

namespace UserInterfaceLibrary.Charts
{
    public static class LiveChartsConverters
    {
        public static Bitmap ChartToImage(CartesianChart chart)
        {
            // Wrapping the chart in a Viewbox and running measure and arrange at its RenderSize
            // gives the chart a laid-out size before it is drawn.
            Viewbox viewbox = new Viewbox { Child = chart };
            viewbox.Measure(chart.RenderSize);
            viewbox.Arrange(new Rect(new System.Windows.Point(0, 0), chart.RenderSize));

            chart.Update(true, true); //force chart redraw
            viewbox.UpdateLayout();

            PngBitmapEncoder encoder = new PngBitmapEncoder();

            // Solution with RenderSize
            RenderTargetBitmap targetBitmap = new RenderTargetBitmap(
                (int)chart.ActualWidth, (int)chart.ActualHeight, 96, 96, PixelFormats.Pbgra32);

            // The bitmap is ActualWidth by ActualHeight, truncated to whole pixels, at 96 DPI.
            targetBitmap.Render(chart);

            BitmapFrame frame = BitmapFrame.Create(targetBitmap);

            encoder.Frames.Add(frame);

            MemoryStream imageStream = new MemoryStream();

            encoder.Save(imageStream);

            return new Bitmap(imageStream);
        }
    }
}
