using OxyPlot.Wpf;

namespace GarroDex.Presentation.Controls
{
    /// <summary>
    /// The plot of the diagnostic graphs (tilt, base deflection).
    /// </summary>
    public class ExtendedPlot : Plot
    {
    }
}
