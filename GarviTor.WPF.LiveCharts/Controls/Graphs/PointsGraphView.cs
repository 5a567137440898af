/*
 * A WPF control that redraws a whole chart onto one canvas from its bound GraphsViewModel. It
 * redraws when the data context changes, when that view model raises PropertyChanged, or when the
 * control is resized. Each draw clears the canvas and takes axis limits from the view model or
 * else from the data. It maps points to pixels inside a fixed margin, draws the frame and tick
 * labels, then the series and the title, and finally calls OnGraphUpdated on the view model.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;
using GarviTor.WPF.LiveCharts.ViewModels;

namespace GarviTor.WPF.LiveCharts.Controls.Graphs
{
    /// <summary>
    /// Draws the <see cref="GraphsViewModel"/> of its data context: axes with ticks and formatted
    /// labels, line series, dots and labelled circles. Redraws when the view model or its size changes.
    /// </summary>
    public class PointsGraphView : UserControl
    {
        /// <summary>
        /// Pixels kept free on every side for labels and titles; the plot area is the control size
        /// less twice this.
        /// </summary>
        private const double s_Margin = 50;
        private const double s_DotSize = 6;
        private const double s_CircleSize = 10;
        /// <summary>
        /// Clipping keeps marks and labels that lie beyond set axis limits from painting outside
        /// the control.
        /// </summary>
        private readonly Canvas m_Canvas = new() { ClipToBounds = true };
        private GraphsViewModel m_Graph;

        public PointsGraphView()
        {
            Content = m_Canvas;
            // A data context of any other type detaches the old view model and leaves nothing
            // drawn.
            DataContextChanged += (_, e) => Attach(e.NewValue as GraphsViewModel);
            SizeChanged += (_, _) => Draw();
        }

        /// <summary>
        /// Unsubscribing the old view model first stops a replaced view model from still triggering
        /// redraws.
        /// </summary>
        private void Attach(GraphsViewModel graph)
        {
            if (m_Graph != null)
                m_Graph.PropertyChanged -= OnGraphChanged;
            m_Graph = graph;
            if (m_Graph != null)
                m_Graph.PropertyChanged += OnGraphChanged;
            Draw();
        }

        /// <summary>
        /// A change to any property, whatever its name, redraws everything.
        /// </summary>
        private void OnGraphChanged(object sender, PropertyChangedEventArgs e) => Draw();

        private void Draw()
        {
            m_Canvas.Children.Clear();
            // A control too small for the margins stays empty, so the scale never uses a zero or
            // negative plot size.
            if (m_Graph == null || ActualWidth <= 2 * s_Margin || ActualHeight <= 2 * s_Margin)
                return;

            var points = m_Graph.Series.SelectMany(s => s.Points).ToList();
            // A NaN setting means automatic: the data extremes are used, or 0 to 1 when there are
            // no points.
            var xMin = Limit(m_Graph.XAxisMinimum, points.Count == 0 ? 0 : points.Min(p => p.X));
            var xMax = Limit(m_Graph.XAxisMaximum, points.Count == 0 ? 1 : points.Max(p => p.X));
            var yMin = Limit(m_Graph.YAxisMinimum, points.Count == 0 ? 0 : points.Min(p => p.Y));
            var yMax = Limit(m_Graph.YAxisMaximum, points.Count == 0 ? 1 : points.Max(p => p.Y));
            // A flat or inverted range is widened by one unit so the scaling never divides by
            // zero; all y equal to 5 gives 5 to 6.
            if (xMax <= xMin) xMax = xMin + 1;
            if (yMax <= yMin) yMax = yMin + 1;

            var width = ActualWidth - 2 * s_Margin;
            var height = ActualHeight - 2 * s_Margin;
            // Y is flipped because screen y grows downward. Example: width 400 and x range 0 to 10
            // put x 2.5 at 50 + 100 = 150.
            Point ToScreen(Point p) => new(s_Margin + (p.X - xMin) / (xMax - xMin) * width,
                s_Margin + (yMax - p.Y) / (yMax - yMin) * height);

            DrawAxes(xMin, xMax, yMin, yMax, width, height);

            foreach (var series in m_Graph.Series)
            {
                // A line series is one polyline through its points in order; every other kind gets
                // one ellipse per point.
                if (series.Kind == GraphSeries.SeriesKind.Line)
                {
                    var line = new Polyline { Stroke = series.Colour, StrokeThickness = 1 };
                    foreach (var p in series.Points)
                        line.Points.Add(ToScreen(p));
                    m_Canvas.Children.Add(line);
                    continue;
                }

                for (var i = 0; i < series.Points.Count; i++)
                {
                    var size = series.Kind == GraphSeries.SeriesKind.Dots ? s_DotSize : s_CircleSize;
                    var mark = new Ellipse { Width = size, Height = size, Stroke = series.Colour, StrokeThickness = 2 };
                    if (series.Kind == GraphSeries.SeriesKind.Dots)
                        mark.Fill = series.Colour;
                    var screen = ToScreen(series.Points[i]);
                    // Offsetting by half the size centres the mark on its point.
                    AddAt(mark, screen.X - size / 2, screen.Y - size / 2);
                    // Labels pair with points by index, and points beyond the label list get none.
                    if (series.Labels != null && i < series.Labels.Count)
                        AddAt(new TextBlock { Text = series.Labels[i], FontSize = 10 }, screen.X + size / 2, screen.Y - size);
                }
            }

            if (!string.IsNullOrEmpty(m_Graph.Title))
                AddAt(new TextBlock { Text = m_Graph.Title, FontWeight = FontWeights.Bold }, s_Margin, 4);

            // Reached only after a full draw, not after the early return above.
            m_Graph.OnGraphUpdated();
        }

        private void DrawAxes(double xMin, double xMax, double yMin, double yMax, double width, double height)
        {
            m_Canvas.Children.Add(new Rectangle { Width = width, Height = height, Stroke = Brushes.Gray });
            // ^1 is the rectangle just added.
            Canvas.SetLeft(m_Canvas.Children[^1], s_Margin);
            Canvas.SetTop(m_Canvas.Children[^1], s_Margin);

            var xStep = Step(m_Graph.XAxisStep, xMax - xMin);
            // Ticks start at the first multiple of the step at or above xMin. The tiny tolerance
            // keeps a tick that lands on xMax despite rounding.
            for (var x = Math.Ceiling(xMin / xStep) * xStep; x <= xMax + xStep * 1e-9; x += xStep)
                AddAt(new TextBlock { Text = m_Graph.XAxisLabelFormatter?.Invoke(x) ?? x.ToString(), FontSize = 10 },
                    s_Margin + (x - xMin) / (xMax - xMin) * width - 10, s_Margin + height + 4);

            var yStep = Step(m_Graph.YAxisStep, yMax - yMin);
            for (var y = Math.Ceiling(yMin / yStep) * yStep; y <= yMax + yStep * 1e-9; y += yStep)
                AddAt(new TextBlock
                {
                    Text = m_Graph.YAxisLabelFormatter?.Invoke(y) ?? y.ToString(), FontSize = 10,
                    RenderTransform = new RotateTransform(-m_Graph.YAxisLabelsRotation)
                }, 2, s_Margin + (yMax - y) / (yMax - yMin) * height - 6);

            if (!string.IsNullOrEmpty(m_Graph.XAxisTitle))
                AddAt(new TextBlock { Text = m_Graph.XAxisTitle }, s_Margin + width / 2, s_Margin + height + 20);
            if (!string.IsNullOrEmpty(m_Graph.YAxisTitle))
                AddAt(new TextBlock { Text = m_Graph.YAxisTitle, RenderTransform = new RotateTransform(-90) }, 2, s_Margin + height / 2);
        }

        private void AddAt(UIElement element, double left, double top)
        {
            m_Canvas.Children.Add(element);
            Canvas.SetLeft(element, left);
            Canvas.SetTop(element, top);
        }

        /// <summary>
        /// NaN marks a limit as not set.
        /// </summary>
        private static double Limit(double set, double fromData) => double.IsNaN(set) ? fromData : set;

        /// <summary>
        /// The set tick spacing, or a tenth of the range when none (or one giving too many ticks) is set.
        /// </summary>
        private static double Step(double set, double range) =>
            double.IsNaN(set) || set <= 0 || range / set > 100 ? range / 10 : set;
    }
}
