using MathsLib;
using System;

namespace PointsLib.Units
{
    public class GenericDimensionalUnit :IDimensionalUnit, IComparable
    {
        // Private fields
        private readonly string _unit_symbol;
        private readonly string _unit_name;
        private readonly double _unit_value;

        // Properties

        public string UnitSymbol { get {return _unit_symbol; } }

        public string UnitName { get { return _unit_name; } }

        public double UnitValue { get { return _unit_value; } }

        // Constructor methods

        public GenericDimensionalUnit(double value, string unit_symbol, string unit_name)
        {
            _unit_value = value;
            _unit_symbol = unit_symbol;
            _unit_name = unit_name;
        }

        /// <summary>
        /// Compares only UnitValue; symbol and name are ignored. A smaller other value returns 1, so
        /// an ascending sort puts smaller values first. A NaN value never equals or exceeds anything
        /// and yields -1. Any non-GenericDimensionalUnit argument, including null, throws.
        /// </summary>
        public int CompareTo(object obj)
        {
            if (obj is GenericDimensionalUnit unit)
            {
                if (UnitValue == unit.UnitValue)
                {
                    return 0;
                }
                else if (UnitValue > unit.UnitValue)
                {
                    return 1;
                }
                else
                {
                    return -1;
                }
            }
            throw new ArgumentException("obj");
        }
    }
}
