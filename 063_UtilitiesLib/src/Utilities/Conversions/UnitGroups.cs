/*
 * Unit systems with display descriptions. Metric is value zero, and converters treat any value
 * other than Imperial or USSurvey as metric.
 */
using System.ComponentModel;

namespace Utilities.Conversions
{
    public enum UnitGroups
    {
        [Description("Metric")]
        Metric,
        [Description("Imperial")]
        Imperial,
        [Description("U.S. Survey")]
        USSurvey
    }
}
