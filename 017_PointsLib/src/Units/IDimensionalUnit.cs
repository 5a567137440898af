/*
 * Comparable unit of measure with a symbol, a name and a numeric value.
 */
using System;

namespace PointsLib.Units
{
    public interface IDimensionalUnit : IComparable
    {
        string UnitSymbol { get; }
        string UnitName { get; }
        double UnitValue { get; }
    }
}
