/*
 * Holds a range value and a direction for a range filter, and builds the filter by reflection from
 * FilteringFactory.CreateFilterByRange, closed over the requested point type. The direction is
 * chosen from two display strings and mapped to FilterSelection.Above or Below only when the
 * filter is created.
 */
using PointsLib;
using PointsLib.Filtering;

using System;
using System.Collections.Generic;
using System.Reflection;

using static PointsLib.Filtering.FilteringFactory;
using static UserInterfaceLibrary.Extensions.LazyExtensionsForIEnumerable;

using UserInterfaceLibrary.MVVMComponents;

namespace UserInterfaceLibrary.Filtering.Controls
{
    internal class FilterByRangeViewModel
         : ViewModel
         , IFilterViewModel
    {
        public bool CanCreate { get { return true; } }

        double _range;

        public double Range
        {
            get { return _range; }
            set { _range = value; notifyPropertyChanged("Range"); }
        }

        const string s_ThresholdGreaterThan = "Threshold greater than";
        const string s_ThresholdLessThan = "Threshold less than";

        public IReadOnlyList<string> ThresholdOptions { get; } = new List<string> { s_ThresholdGreaterThan, s_ThresholdLessThan };

        /// <summary>
        /// Nothing is selected at first, so this starts as null; Range likewise starts at 0.
        /// </summary>
        string _selected_threshold_option;

        public string SelectedThresholdOption
        {
            get { return _selected_threshold_option; }
            set { _selected_threshold_option = value;  notifyPropertyChanged("SelectedThresholdOption"); }
        }

        public FilterByRangeViewModel()
            : base(false)
        {

        }

        public IPointFilter<T>? CreateFilter<T>() where T : I3DCoordinate
        {
            return (IPointFilter<T>?)createFilter(typeof(T));
        }

        private object? createFilter(Type type)
        {
            // GetMethod must find the overload taking exactly (double, FilterSelection). Range is
            // boxed into the argument array.
            return typeof(FilteringFactory)
                .GetMethod(nameof(FilteringFactory.CreateFilterByRange), new Type[] { typeof(double), typeof(FilterSelection) })
                .MakeGenericMethod(new Type[] { type })
                .Invoke(null, new object[] { Range, getThresholdOption() });
        }

        private FilterSelection getThresholdOption()
        {
            // Only the exact greater-than text maps to Above. Any other value, null included, maps
            // to Below, so an untouched selection filters Below.
            return SelectedThresholdOption == s_ThresholdGreaterThan
                ? FilterSelection.Above
                : FilterSelection.Below;
        }
    }
}
