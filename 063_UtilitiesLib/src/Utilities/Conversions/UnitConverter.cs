/*
 * Wraps UnitConverters with a unit group fixed at construction, so callers convert distances and
 * bulk densities without passing the group each time. The float overloads widen to double, call
 * the double version and narrow the result back.
 */
namespace Utilities.Conversions
{
    public class UnitConverter
    {
        UnitGroups m_DesiredUnit;
        /// <summary>
        /// A Metric group makes every method return its input unchanged, because UnitConverters
        /// treats Metric as the identity case.
        /// </summary>
        public UnitConverter(UnitGroups desiredUnit)
        {
            m_DesiredUnit = desiredUnit;
        }

        public float ConvertDistanceFromMetric(float meters)
        {
            return (float)ConvertDistanceFromMetric((double)meters);
        }

        public float ConvertDistanceToMetric(float meters)
        {
            return (float)ConvertDistanceToMetric((double)meters);
        }

        public double ConvertDistanceFromMetric(double meters)
        {
            return UnitConverters.MetersToFeet(meters, m_DesiredUnit);
        }

        public double ConvertDistanceToMetric(double nonMetricDistance)
        {
            return UnitConverters.FeetToMeters(nonMetricDistance, m_DesiredUnit);
        }

        public double ConvertBulkDensityToMetric(double nonMetricDensity)
        {
            return UnitConverters.ImperialDensityToMetricDensity(nonMetricDensity, m_DesiredUnit);
        }

        public double ConvertBulkDensityFromMetric (double metricDensity)
        {
            return UnitConverters.MetricDensityToImperialDensity(metricDensity, m_DesiredUnit);
        }
    }
}
