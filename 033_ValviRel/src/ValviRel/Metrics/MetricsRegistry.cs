/*
 * Sets up StructureMap so that IMetricsReporter, IAppMetrics and IServiceMetrics all resolve to
 * MetricsReporter.
 */
using InTouch.Metrics.Abstractions;
using StructureMap;

namespace InTouch.Metrics
{
    public class MetricsRegistry : Registry
    {
        public MetricsRegistry()
        {
            For<IMetricsReporter>().Use<MetricsReporter>().Transient();
            // Forwarded requests resolve through the IMetricsReporter registration, so they share
            // its transient lifecycle.
            Forward<IMetricsReporter, IAppMetrics>();
            Forward<IMetricsReporter, IServiceMetrics>();
        }
    }
}
