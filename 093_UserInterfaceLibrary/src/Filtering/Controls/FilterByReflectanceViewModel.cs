/*
 * Configures a reflectance filter in one of two modes, both held in the single flag _sd_filter.
 * The absolute mode uses a reflectance threshold with a chosen direction; the other mode uses a
 * number of standard deviations. IsAbsoluteValueFilter and IsStandardDeviationFilter are opposite
 * views of that flag, and each setter notifies both so bound controls stay in step. createFilter
 * invokes FilteringFactory.CreateFilterByReflectance by reflection with the arguments of the
 * active mode.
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
    internal class FilterByReflectanceViewModel
         : ViewModel
         , IFilterViewModel
    {
        public bool CanCreate { get { return true; } }

        double _reflectance;

        public bool IsAbsoluteValueFilter
        {
            get { return !_sd_filter; }
            set { _sd_filter = !value;  notifyPropertyChanged(() => IsStandardDeviationFilter); notifyPropertyChanged("IsAbsoluteValueFilter"); }
        }

        public bool IsStandardDeviationFilter
        {
            get { return _sd_filter; }
            set { _sd_filter = value; notifyPropertyChanged(() => IsAbsoluteValueFilter); notifyPropertyChanged("IsStandardDeviationFilter"); }
        }

        public double Reflectance
        {
            get { return _reflectance; }
            set { _reflectance = value; notifyPropertyChanged("Reflectance"); }
        }

        double _refl_sds;

        public double ReflectanceStandardDeviations
        {
            get { return _refl_sds; }
            set { _refl_sds = value;  notifyPropertyChanged("ReflectanceStandardDeviations"); }
        }

        const string s_ThresholdGreaterThan = "Threshold greater than";
        const string s_ThresholdLessThan = "Threshold less than";

        public IReadOnlyList<string> ThresholdOptions { get; } = new List<string> { s_ThresholdGreaterThan, s_ThresholdLessThan };

        string _selected_threshold_option;

        public string SelectedThresholdOption
        {
            get { return _selected_threshold_option; }
            set { _selected_threshold_option = value;  notifyPropertyChanged("SelectedThresholdOption"); }
        }

        /// <summary>
        /// Declared after the properties that use it. The constructor sets it through
        /// IsAbsoluteValueFilter, so the mode change is announced.
        /// </summary>
        bool _sd_filter;

        public FilterByReflectanceViewModel()
            : base(false)
        {
            // Defaults: threshold 1000, 2 standard deviations, absolute mode, and no direction
            // chosen.
            _reflectance = 1000;
            _refl_sds = 2;
            IsAbsoluteValueFilter = true;
        }

        public IPointFilter<T>? CreateFilter<T>() where T : I3DCoordinate
        {
            return (IPointFilter<T>?)createFilter(typeof(T));
        }

        private object? createFilter(Type type)
        {
            // One overload serves both modes, and the double means different things in each.
            // Example with the defaults: absolute mode passes (1000, Below) because no direction
            // is selected, while deviation mode passes (2, StandardDeviation).
            var method_info = typeof(FilteringFactory).GetMethod(nameof(FilteringFactory.CreateFilterByReflectance), new Type[] { typeof(double), typeof(FilterSelection) });
            return IsAbsoluteValueFilter
                ? method_info.MakeGenericMethod(new Type[] { type }).Invoke(null, new object[] { Reflectance, getThresholdOption() })
                : method_info.MakeGenericMethod(new Type[] { type }).Invoke(null, new object[] { ReflectanceStandardDeviations, FilterSelection.StandardDeviation });
        }

        private FilterSelection getThresholdOption()
        {
            // Anything other than the exact greater-than text, null included, gives Below.
            return SelectedThresholdOption == s_ThresholdGreaterThan
                ? FilterSelection.Above
                : FilterSelection.Below;
        }
    }
}
