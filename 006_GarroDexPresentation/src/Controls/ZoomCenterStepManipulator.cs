/*
 * Zooms both plot axes about their centers by one fixed step each time the manipulation starts,
 * then redraws without reloading data.
 */
using System.Diagnostics.CodeAnalysis;
using OxyPlot;

namespace GarroDex.Presentation.Controls
{
    [ExcludeFromCodeCoverage]
    public class ZoomCenterStepManipulator : MouseManipulator
    {
        public ZoomCenterStepManipulator(IPlotView plotView) : base(plotView)
        {
            Factor = 0.05;
        }

        public bool FineControl
        {
            get;
            set;
        }

        public double ZoomDelta
        {
            get;
            set;
        }

        public double Factor
        {
            get;
            set;
        }

        public override void Started(OxyMouseEventArgs e)
        {
            base.Started(e);
            // With Factor 0.05, a positive ZoomDelta gives 1.05 (zoom in) and zero or negative
            // gives 0.95. FineControl divides the step by three, giving about 1.0167 or 0.9833.
            var factor = FineControl ? Factor / 3 : Factor;
            var zoomFactor = ZoomDelta > 0 ? 1 + factor : 1 - factor;
            XAxis?.ZoomAtCenter(zoomFactor);
            YAxis?.ZoomAtCenter(zoomFactor);

            PlotView.InvalidatePlot(false);
        }
    }
}
