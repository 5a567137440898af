using System.Collections.Immutable;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using UserInterfaceLibrary.MVVMComponents;
using PointsLib.Filtering;
using PointsLib;
using UserInterfaceLibrary.Filtering.Controls;
using UtilitiesWindows;

namespace UserInterfaceLibrary.Filtering;

/// <summary>
/// View model for the filtering control
/// </summary>
public class FilteringControlViewModel<T> : ViewModel where T : I3DCoordinate
{
    /// <summary>
    /// Stores the control for filtering the points
    /// </summary>
    private UserControl _filter_control;

    /// <summary>
    /// Each read of a command property builds a new command object.
    /// </summary>
    public ICommand AddFilter => new GenericCommand(() => addFilter()); 

    /// <summary>
    /// Gets the collection of filtering methodologies that could applied to these point clouds
    /// </summary>
    public IEnumerable<string> ApplicableFilters => _applicable_filters;

    /// <summary>
    /// True only when the shown control can create a filter; a FilterView showing an existing
    /// filter does not.
    /// </summary>
    public bool CanCreate => _filter_control is IFilterControl;

    /// <summary>
    /// Returns the current filiter control referenced by the UI
    /// </summary>
    public UserControl FilterControl
    {
        get => _filter_control;
        private set
        {
            _filter_control = value;
            notifyPropertyChanged(nameof(FilterControl));
            // CanCreate depends on the control, so it is notified with it.
            notifyPropertyChanged(() => CanCreate);
        }
    }

    public ICommand DeleteFilter => new GenericCommand(() => deleteSelectedFilter());
    
    public ICommand DiscardFilterChanges => new GenericCommand(() => discardFilterChanges());

    public ICommand MoveFilterUp => new GenericCommand(() => moveSelectedFilterUp());

    public ICommand MoveFilterDown => new GenericCommand(() => moveSelectedFilterDown());

    public IReadOnlyList<IPointFilter<T>> PointFilters {
        get => _point_filters;
        set
        {
            // Copied to an immutable list so editing creates a new list and the provider's list is
            // left unchanged until saved.
            _point_filters = value.ToImmutableList();
            notifyPropertyChanged(nameof(PointFilters));
        }
    }

    /// <summary>
    /// Stores the point filters edited in the UI
    /// </summary>
    private ImmutableList<IPointFilter<T>> _point_filters;

    public ICommand SaveFilterChanges => new GenericCommand(() => saveFilters());

    /// <summary>
    /// Stores the filter created by the user that is currently selected
    /// </summary>
    public IPointFilter<T> SelectedFilter
    { 
        get => _selected_filter;
        set 
        {
            // Choosing an existing filter clears the name selection and the reverse, so only one
            // of the two is ever non-null.
            _selected_filter = value;
            if (value != null)
            {
                viewFilter(_selected_filter);
                SelectedFilterName = null;
            }
            notifyPropertyChanged(nameof(SelectedFilter));
        }
    }

    /// <summary>
    /// Stores the names of filters visible in the UI that are currently selected
    /// </summary>
    public string SelectedFilterName
    {
        get => _selected_filter_name;
        set
        {
            _selected_filter_name = value;
            if (value != null) 
            {
                setFilterControl(value);
                SelectedFilter = null;
            }
            notifyPropertyChanged(nameof(SelectedFilterName));
        }
    }

    /// <summary>
    /// Stores the names of filtering methodologies applicable to the current type of points
    /// </summary>
    private readonly IImmutableList<string> _applicable_filters;

    /// <summary>
    /// Stores the selected filter name
    /// </summary>
    private string _selected_filter_name;

    /// <summary>
    /// Stores the selected filter
    /// </summary>
    private IPointFilter<T> _selected_filter;

    /// <summary>
    /// Stores the IFilterProvider that this VM updates
    /// </summary>
    private readonly IFilterProvider<T> _filter_provider;

    public FilteringControlViewModel(IFilterProvider<T> filter_provder) : base(false)
    {
        _filter_provider = filter_provder;
        // Edits go to a copy; the provider sees them only when saveFilters runs.
        PointFilters = filter_provder.PointFilters.ToImmutableList();
        // Worked out once in the constructor, so filters registered later do not appear.
        _applicable_filters = FilteringControlFactory.GetFilterNamesSupportingCoordinate<T>().ToImmutableList();
    }

    private void addFilter()
    {
        PointFilters = _point_filters.Add((FilterControl as IFilterControl).FilterViewModel.CreateFilter<T>());
    }

    private void deleteSelectedFilter()
    {
        // Removes by reference, so only the selected instance is dropped.
        PointFilters = PointFilters.Where(fltr => fltr != SelectedFilter).ToImmutableList();
    }

    private void discardFilterChanges()
    {
        // Closes whichever window is active; unsaved edits are simply dropped.
        Application.Current.Windows.OfType<Window>().Where(wnd => wnd.IsActive).SingleOrDefault().Close();
    }

    /// <summary>
    /// Move SelectedFilter up in the Point filter control
    /// </summary>
    private void moveSelectedFilterUp()
    {
        if (SelectedFilter == null || PointFilters.Count <= 1)
        {
            return;
        }
        IPointFilter<T> stored_filter = null;
        // Pairs each item with its successor, with null after the last. When the successor is the
        // selected filter the two swap places; the selected filter at the top has no predecessor
        // and stays where it is.
        PointFilters = PointFilters.Zip(PointFilters.Skip(1).Concat([null as IPointFilter<T>]), 
                    (fltr1, fltr2) => 
                    {
                        if (fltr2 == SelectedFilter && fltr2 != null)
                        {
                            stored_filter = fltr1;
                            return fltr2;
                        }
                        else if (stored_filter != null && fltr1 == SelectedFilter)
                        {
                            return stored_filter;
                        }
                        return fltr1;
                    }).ToImmutableList();
    }

    /// <summary>
    /// Move SelectedFilter down in the Point filter control
    /// </summary>
    private void moveSelectedFilterDown()
    {
        if (SelectedFilter == null || PointFilters.Count <= 1)
        {
            return;
        }
        IPointFilter<T> stored_filter = null;
        // Pairs each item with its successor, with null after the last. The selected filter takes
        // its successor's place and the stored successor is then replaced by the selected filter;
        // at the bottom the successor is null and nothing moves.
        PointFilters = PointFilters.Skip(1).Concat([null as IPointFilter<T>])
            .Zip(PointFilters, 
                (fltr1, fltr2) => 
                {
                    if (fltr2 == SelectedFilter && fltr1 != null)
                    {
                        stored_filter = fltr1;
                        return fltr1;
                    }
                    else if (stored_filter != null && fltr2 == stored_filter)
                    {
                        return SelectedFilter;
                    }
                    return fltr2;
                }).ToImmutableList();
    }

    private void saveFilters()
    {
        // Hands the edited list to the provider before the window closes.
        _filter_provider.PointFilters = PointFilters;
        Application.Current.Windows.OfType<Window>().Where(wnd => wnd.IsActive).SingleOrDefault().Close();
    }

    private void setFilterControl(string control_name)
    {
        FilterControl = FilteringControlFactory.CreateFilterControlFromName(control_name);
    }

    private void viewFilter(IPointFilter filter)
    {
        FilterControl = new FilterView(filter);
    }
}
