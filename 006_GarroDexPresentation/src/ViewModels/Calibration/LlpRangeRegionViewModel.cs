/*
 * Models polygon regions that sit on a canvas for a range display. An abstract base keeps each
 * item's position, fixed size and stacking order and raises change notifications, and the derived
 * region adds its outline points, its bounds and a selected flag. A region is built either from a
 * rectangle, which places it at the rectangle's corner with a rectangular outline, or from a point
 * array, which places it at the origin and keeps the points as given. Update then sets Selected
 * from a shared coverage array.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Media;

namespace GarroDex.Presentation.ViewModels.Calibration;

/// <summary>
/// Width and Height are fixed at construction. Only derived types can set Left, Top and ZIndex, and
/// each of these raises a change notification only when its value differs.
/// </summary>
[ExcludeFromCodeCoverage]
public abstract class LlpRangeItemViewModel : Caliburn.Micro.PropertyChangedBase
{
    private double _left;
    private double _top;
    private int _zIndex;

    protected LlpRangeItemViewModel(double width, double height)
    {
        Width = width;
        Height = height;
    }

    public double Top
    {
        get => _top;
        protected set
        {
            // double.Epsilon is the smallest positive double, so this test skips only exact
            // repeats, and any real move, however small, still notifies bindings.
            if (Math.Abs(_top - value) < double.Epsilon)
            {
                return;
            }

            _top = value;

            NotifyOfPropertyChange();
        }
    }

    public double Left
    {
        get => _left;
        protected set
        {
            if (Math.Abs(_left - value) < double.Epsilon)
            {
                return;
            }

            _left = value;
            NotifyOfPropertyChange();
        }
    }

    public double Width { get; }
    public double Height { get; }

    public int ZIndex
    {
        get => _zIndex;
        protected set
        {
            if (Math.Abs(_zIndex - value) < double.Epsilon)
            {
                return;
            }

            _zIndex = value;
            NotifyOfPropertyChange();
        }
    }
}

[ExcludeFromCodeCoverage]
public class LlpRangeRegionViewModel : LlpRangeItemViewModel
{
    private readonly int _index;
    private bool _selected;

    /// <summary>
    /// The outline is the rectangle's four corners relative to its own corner. For example, bounds
    /// (10,20) with size 30x40 gives Left 10, Top 20 and points (0,0),(30,0),(30,40),(0,40).
    /// </summary>
    public LlpRangeRegionViewModel(int index, Rect bounds) : base(bounds.Width, bounds.Height)
    {
        _index = index;
        Bounds = bounds;
        Left = bounds.Left;
        Top = bounds.Top;
        ZIndex = 0;

        // The platform component sends the points already normalize to zero with "Left" and "Top"
        Points = new PointCollection(new[]
        {
            new Point(0, 0),
            new Point(Bounds.Width, 0),
            new Point(Bounds.Width, Bounds.Height),
            new Point(0, Bounds.Height)
        });
    }

    /// <summary>
    /// Width and height are taken from the extent of the points before the base constructor runs,
    /// because the base stores them. Bounds starts at the smallest X and Y while Left and Top stay
    /// 0. For (2,5),(8,5),(8,9),(2,9) this gives width 6, height 4 and Bounds at (2,5) with size
    /// 6x4.
    /// </summary>
    public LlpRangeRegionViewModel(int index, Point[] points) :
        base(CalculateWidth(points), CalculateHeight(points))
    {
        _index = index;
        Bounds = new Rect(CalculateTopLeft(points), new Size(Width, Height));
        Left = 0;
        Top = 0;
        ZIndex = 0;

        // The platform component sends the points already normalize to zero with "Left" and "Top"
        Points = new PointCollection(points);
    }

    /// <summary>
    /// Minimum X and minimum Y are found independently, so the corner need not be one of the
    /// points; an empty array returns (MaxValue, MaxValue).
    /// </summary>
    private static Point CalculateTopLeft(Point[] points)
    {
        var y = double.MaxValue;
        var x = double.MaxValue;

        foreach (var point in points)
        {
            if (point.Y < y)
            {
                y = point.Y;
            }

            if (point.X < x)
            {
                x = point.X;
            }
        }

        return new Point(x, y);
    }

    /// <summary>
    /// Height is max Y minus min Y, so a single point or a flat outline gives 0.
    /// </summary>
    private static double CalculateHeight(Point[] points)
    {
        var min = double.MaxValue;
        var max = double.MinValue;

        foreach (var point in points)
        {
            if (point.Y < min)
            {
                min = point.Y;
            }

            if (point.Y > max)
            {
                max = point.Y;
            }
        }

        return max - min;
    }

    /// <summary>
    /// Width is max X minus min X, traced the same way as the height.
    /// </summary>
    private static double CalculateWidth(Point[] points)
    {
        var min = double.MaxValue;
        var max = double.MinValue;

        foreach (var point in points)
        {
            if (point.X < min)
            {
                min = point.X;
            }

            if (point.X > max)
            {
                max = point.X;
            }
        }

        return max - min;
    }

    public Rect Bounds { get; }
    public PointCollection Points { get; }

    public bool Selected
    {
        get => _selected;
        private set
        {
            if (_selected == value)
            {
                return;
            }

            _selected = value;
            NotifyOfPropertyChange();
        }
    }

    /// <summary>
    /// covered is looked up by the index given at construction, so it must have more entries than
    /// that index or the lookup throws; Selected notifies only when the flag changes.
    /// </summary>
    public void Update(bool[] covered)
    {
        Selected = covered[_index];
    }
}
