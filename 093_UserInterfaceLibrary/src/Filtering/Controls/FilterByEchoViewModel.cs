/*
 * Lets the user choose which laser echoes (single, first, interior, last) go into an echo filter,
 * and turns those choices into one. Single and last start enabled. CreateFilter<T> passes T as a
 * runtime type to createFilter. That method builds the echo list from the flags, then invokes the
 * generic FilteringFactory.CreateFilterByEcho through reflection, closed over that type.
 */
using System.Collections.Generic;

using PointsLib;
using PointsLib.Filtering;

using UserInterfaceLibrary.MVVMComponents;

using static UserInterfaceLibrary.Extensions.LazyExtensionsForIEnumerable;

namespace UserInterfaceLibrary.Filtering.Controls
{
    internal class FilterByEchoViewModel
         : ViewModel
         , IFilterViewModel
    {
        public bool CanCreate { get { return true; } }

        bool _single;

        public bool IsSingleReturnEnabled
        {
            get { return _single; }
            set { _single = value; notifyPropertyChanged("IsSingleReturnEnabled"); }
        }

        bool _first;

        public bool IsFirstReturnEnabled
        {
            get { return _first; }
            set { _first = value; notifyPropertyChanged("IsFirstReturnEnabled"); }
        }

        bool _interior;

        public bool IsInteriorReturnEnabled
        {
            get { return _interior; }
            set { _interior = value; notifyPropertyChanged("IsInteriorReturnEnabled"); }
        }

        bool _last;

        public bool IsLastReturnEnabled
        {
            get { return _last; }
            set { _last = value; notifyPropertyChanged("IsLastReturnEnabled"); }
        }

        public FilterByEchoViewModel()
            : base(false)
        {
            // Fields are set directly, so construction raises no property-change notifications.
            _single = true;
            _first = false;
            _interior = false;
            _last = true;
        }

        public IPointFilter<T>? CreateFilter<T>() where T : I3DCoordinate
        {
            return (IPointFilter<T>?)createFilter(typeof(T));
        }

        private object? createFilter(System.Type type)
        {
            // Echoes are added in a fixed order. Example: the defaults give [Single, Last]. If
            // every flag is cleared, an empty list is passed on.
            List<LaserEcho> echoes = new List<LaserEcho>();

            if (IsSingleReturnEnabled)
                echoes.Add(LaserEcho.Single);

            if (IsFirstReturnEnabled)
                echoes.Add(LaserEcho.First);

            if (IsInteriorReturnEnabled)
                echoes.Add(LaserEcho.Interior);

            if (IsLastReturnEnabled)
                echoes.Add(LaserEcho.Last);

            // The lookup selects the overload taking IEnumerable<LaserEcho>; Invoke gets a null
            // target because the method is static. An exception thrown inside the factory arrives
            // wrapped in TargetInvocationException. A result that is not IPointFilter<T> makes the
            // cast in CreateFilter throw.
            return typeof(FilteringFactory)
                .GetMethod(nameof(FilteringFactory.CreateFilterByEcho), new System.Type[] { typeof(IEnumerable<LaserEcho>) })
                .MakeGenericMethod(new System.Type[] { type })
                .Invoke(null, new object[] { echoes });
        }
    }
}
