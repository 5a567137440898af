namespace InTouch.Metrics.Abstractions;

/// <summary>
/// The one reporter behind both metrics contracts (see <see cref="MetricsRegistry"/>).
/// </summary>
public interface IMetricsReporter : IServiceMetrics, IAppMetrics
{
}
