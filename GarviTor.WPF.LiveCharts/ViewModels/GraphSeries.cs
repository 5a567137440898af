using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;

namespace GarviTor.WPF.LiveCharts.ViewModels
{
    /// <summary>
    /// One plotted series: its points, optional point labels, how it is drawn and its colour.
    /// </summary>
    public class GraphSeries
    {
        public enum SeriesKind
        {
            Dots,
            Circles,
            Line
        }

        public string Title { get; set; }
        public SeriesKind Kind { get; set; }
        public Brush Colour { get; set; }
        public List<Point> Points { get; } = new();
        public List<string> Labels { get; set; }
    }
}
