using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using GarviTor.WPF.MVVMComponents;
using LiveCharts;

namespace GarviTor.WPF.LiveCharts.ViewModels
{
    /// <summary>
    /// Data and axes of an XY graph: series of dots (filled), circles (open) and lines, axis limits,
    /// tick spacing and label formats. A <see cref="Controls.Graphs.PointsGraphView"/> draws it.
    /// </summary>
    public class GraphsViewModel : ViewModel
    {
        private static readonly Brush[] s_DefaultColours =
            { Brushes.SteelBlue, Brushes.DarkOrange, Brushes.ForestGreen, Brushes.Firebrick, Brushes.MediumPurple };

        /// <summary>
        /// Called by the view once it has drawn the graph
        /// </summary>
        private readonly Action m_GraphUpdated;

        public GraphsViewModel() { }

        public GraphsViewModel(Action graphUpdated)
        {
            m_GraphUpdated = graphUpdated;
        }

        public string Title { get; private set; }
        public string XAxisTitle { get; private set; }
        public string YAxisTitle { get; private set; }
        public List<GraphSeries> Series { get; private set; } = new();

        public double XAxisMinimum { get => m_XAxisMinimum; set { m_XAxisMinimum = value; NotifyPropertyChanged(nameof(XAxisMinimum)); } }
        private double m_XAxisMinimum = double.NaN;
        public double XAxisMaximum { get => m_XAxisMaximum; set { m_XAxisMaximum = value; NotifyPropertyChanged(nameof(XAxisMaximum)); } }
        private double m_XAxisMaximum = double.NaN;
        public double YAxisMinimum { get => m_YAxisMinimum; set { m_YAxisMinimum = value; NotifyPropertyChanged(nameof(YAxisMinimum)); } }
        private double m_YAxisMinimum = double.NaN;
        public double YAxisMaximum { get => m_YAxisMaximum; set { m_YAxisMaximum = value; NotifyPropertyChanged(nameof(YAxisMaximum)); } }
        private double m_YAxisMaximum = double.NaN;

        /// <summary>
        /// Tick spacing; NaN lets the view choose
        /// </summary>
        public double XAxisStep { get; private set; } = double.NaN;
        public double YAxisStep { get; private set; } = double.NaN;

        public Func<double, string> XAxisLabelFormatter { get => m_XAxisLabelFormatter; set { m_XAxisLabelFormatter = value; NotifyPropertyChanged(nameof(XAxisLabelFormatter)); } }
        private Func<double, string> m_XAxisLabelFormatter = x => x.ToString("0.##");
        public Func<double, string> YAxisLabelFormatter { get => m_YAxisLabelFormatter; set { m_YAxisLabelFormatter = value; NotifyPropertyChanged(nameof(YAxisLabelFormatter)); } }
        private Func<double, string> m_YAxisLabelFormatter = y => y.ToString("0.##");

        /// <summary>
        /// Rotation of the Y axis labels in degrees
        /// </summary>
        public double YAxisLabelsRotation { get => m_YAxisLabelsRotation; set { m_YAxisLabelsRotation = value; NotifyPropertyChanged(nameof(YAxisLabelsRotation)); } }
        private double m_YAxisLabelsRotation;

        public ZoomingOptions ZoomMode { get => m_ZoomMode; set { m_ZoomMode = value; NotifyPropertyChanged(nameof(ZoomMode)); } }
        private ZoomingOptions m_ZoomMode = ZoomingOptions.Xy;
        public PanningOptions PanMode { get => m_PanMode; set { m_PanMode = value; NotifyPropertyChanged(nameof(PanMode)); } }
        private PanningOptions m_PanMode = PanningOptions.Xy;

        /// <summary>
        /// Sets both axes' limits and tick spacing at once.
        /// </summary>
        public void SetAxisMinMaxAndTickSpacing(double xMin, double xMax, double xStep, double yMin, double yMax, double yStep)
        {
            m_XAxisMinimum = xMin;
            m_XAxisMaximum = xMax;
            XAxisStep = xStep;
            m_YAxisMinimum = yMin;
            m_YAxisMaximum = yMax;
            YAxisStep = yStep;
            NotifyPropertyChanged(nameof(Series));
        }

        /// <summary>
        /// Plots dot series (dotXs[i], dotYs[i]) and circle series (circleXs[i], circleYs[i]); the
        /// labels name the circle points.
        /// </summary>
        public void PlotDotsAndCircles(List<IEnumerable<double>> dotXs, List<IEnumerable<double>> dotYs,
            List<IEnumerable<double>> circleXs, List<IEnumerable<double>> circleYs,
            List<List<string>> labels, string title)
        {
            PlotDotsAndCircles(dotXs, dotYs, circleXs, circleYs, null, labels, title, null, null, null);
        }

        /// <summary>
        /// Plots dot series and circle series with their own labels, series names and circle colours.
        /// A null entry in a list of series is an empty series (nothing drawn).
        /// </summary>
        public void PlotDotsAndCircles(List<IEnumerable<double>> dotXs, List<IEnumerable<double>> dotYs,
            List<IEnumerable<double>> circleXs, List<IEnumerable<double>> circleYs,
            List<List<string>> dotLabels, List<List<string>> circleLabels, string title,
            List<string> dotTitles, List<string> circleTitles, List<Brush> circleColours)
        {
            Title = title;
            var series = new List<GraphSeries>();
            AddSeries(series, GraphSeries.SeriesKind.Dots, dotXs, dotYs, dotLabels, dotTitles, null);
            AddSeries(series, GraphSeries.SeriesKind.Circles, circleXs, circleYs, circleLabels, circleTitles, circleColours);
            SetSeries(series);
        }

        /// <summary>
        /// Plots line series (xs[i], ys[i]) with circle series on top, and the axis titles.
        /// </summary>
        public void PlotXYLineAndCircles(List<IEnumerable<double>> xs, List<IEnumerable<double>> ys,
            List<IEnumerable<double>> circleXs, List<IEnumerable<double>> circleYs,
            List<List<string>> circleLabels, string title, List<string> lineTitles, List<string> circleTitles,
            string xAxisTitle, string yAxisTitle)
        {
            Title = title;
            XAxisTitle = xAxisTitle;
            YAxisTitle = yAxisTitle;
            var series = new List<GraphSeries>();
            AddSeries(series, GraphSeries.SeriesKind.Line, xs, ys, null, lineTitles, null);
            AddSeries(series, GraphSeries.SeriesKind.Circles, circleXs, circleYs, circleLabels, circleTitles, null);
            SetSeries(series);
        }

        /// <summary>
        /// Called by the view when it has drawn the graph
        /// </summary>
        public void OnGraphUpdated() => m_GraphUpdated?.Invoke();

        private void SetSeries(List<GraphSeries> series)
        {
            Series = series;
            NotifyPropertyChanged(nameof(Title));
            NotifyPropertyChanged(nameof(Series));
        }

        private static void AddSeries(List<GraphSeries> series, GraphSeries.SeriesKind kind,
            List<IEnumerable<double>> xs, List<IEnumerable<double>> ys, List<List<string>> labels,
            List<string> titles, List<Brush> colours)
        {
            if (xs == null || ys == null)
                return;
            for (var i = 0; i < Math.Min(xs.Count, ys.Count); i++)
            {
                var graphSeries = new GraphSeries
                {
                    Kind = kind,
                    Title = titles != null && i < titles.Count ? titles[i] : "",
                    Colour = colours != null && i < colours.Count ? colours[i] : s_DefaultColours[series.Count % s_DefaultColours.Length],
                    Labels = labels != null && i < labels.Count ? labels[i] : null
                };
                if (xs[i] != null && ys[i] != null)
                    graphSeries.Points.AddRange(xs[i].Zip(ys[i], (x, y) => new Point(x, y)));
                series.Add(graphSeries);
            }
        }
    }
}
