// Stand-in for LiveCharts (not served): the zoom and pan options of a cartesian chart.
namespace LiveCharts
{
    /// <summary>
    /// Axes a chart zooms along with the mouse wheel.
    /// </summary>
    public enum ZoomingOptions
    {
        None,
        X,
        Y,
        Xy
    }

    /// <summary>
    /// Axes a chart pans along when dragged.
    /// </summary>
    public enum PanningOptions
    {
        None,
        X,
        Y,
        Xy
    }
}
