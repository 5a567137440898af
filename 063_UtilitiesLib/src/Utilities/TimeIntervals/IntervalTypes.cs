/*
 * Time interval choices, each with a Description giving its display text; Day is the default
 * value.
 */
using System;
using System.ComponentModel;

namespace Utilities.TimeIntervals
{
    public enum IntervalTypes
    {
        [Description("Day")]
        Day,
        [Description("Week")]
        Week,
        [Description("Month")]
        Month,
        [Description("Range")]
        Range
    }
}
