using System.Collections.Generic;
using System.Linq;

namespace PointsLib.Units
{
    public static class DimensionalUnitFactory
    {
        // Create methods

        /// <summary>
        /// Creates a list of dimensionalunits from a list of double values and a standard unit symbol and unit name.
        /// </summary>
        /// <param name="values">A list of double values that correctly encode their units.</param>
        /// <param name="unit_symbol">The unit symbol e.g. m</param>
        /// <param name="unit_name">The unit name e.g. metres</param>
        /// <returns></returns>
        public static IEnumerable<IDimensionalUnit> CreateFromEnumerable(IEnumerable<double> values, string unit_symbol, string unit_name)
        {
            // ToList enumerates the input once, immediately. Every value gets the same symbol and
            // name.
            return values.Select((double val) => new GenericDimensionalUnit(val, unit_symbol, unit_name)).ToList();
        }

        /// <summary>
        /// Creates a list of dimensionalunits from a list of double values and a standard unit symbol and unit name.
        /// </summary>
        /// <param name="values">A list of double values that correctly encode their units.</param>
        /// <param name="unit_symbol">The unit symbol e.g. m</param>
        /// <param name="unit_name">The unit name e.g. metres</param>
        /// <returns></returns>
        public static IReadOnlyList<IDimensionalUnit> CreateFromList(IReadOnlyList<double> values, string unit_symbol, string unit_name)
        {
            // Same as CreateFromEnumerable but typed as a read-only list. Output order and count
            // match the input.
            return values.Select<double, IDimensionalUnit>((double val) => new GenericDimensionalUnit(val, unit_symbol, unit_name)).ToList();
        }
    }
}
