using UserInterfaceLibrary.MVVMComponents;
using PointsLib.Filtering;
using PointsLib;

namespace UserInterfaceLibrary.Filtering.Controls;

/// <summary>
/// This class defines the filter by deviation view model
/// </summary>
internal class FilterByDeviationViewModel : ViewModel, IFilterViewModel
{
    /// <inheritdoc/>
    public bool CanCreate => true;

    /// <summary>
    /// Stores the deviation
    /// </summary>
    private double _deviation;
    public double Deviation 
    { 
        get => _deviation;
        set
        {
            _deviation = value;
            notifyPropertyChanged(nameof(Deviation));
        }
    }

    /// <summary>
    /// Stores the selected threshold option
    /// </summary>
    private string _selected_threshold_option;
    /// <summary>
    /// Compared with the option strings below; null or any other value selects Below.
    /// </summary>
    public string SelectedThresholdOption
    {
        get => _selected_threshold_option;
        set
        {
            _selected_threshold_option = value;
            notifyPropertyChanged(nameof(SelectedThresholdOption));
        }
    }

    private const string s_ThresholdGreaterThan = "Threshold greater than";
    private const string s_ThresholdLessThan = "Threshold less than";

    /// <summary>
    /// Defines the threshold options for the UI
    /// </summary>
    public IReadOnlyList<string> ThresholdOptions { get; } = new List<string>() { s_ThresholdGreaterThan, s_ThresholdLessThan };

    public FilterByDeviationViewModel() : base(false)
    {
    }

    /// <inheritdoc/>
    public IPointFilter<T> CreateFilter<T>() where T : I3DCoordinate
    {
        return (IPointFilter<T>)createFilter(typeof(T));
    }

    /// <summary>
    /// Calculates the threshold option
    /// </summary>
    /// <returns></returns>
    private FilterSelection getThresholdOption()
    {
        // Anything other than the "greater than" option, including no selection, becomes Below.
        return SelectedThresholdOption == s_ThresholdGreaterThan ? FilterSelection.Above : FilterSelection.Below;
    }

    /// <summary>
    /// Creates a filter of type T when accessed via reflection
    /// </summary>
    /// <param name="type"></param>
    /// <returns></returns>
    private object createFilter(Type type)
    {
        // T is only known at run time here, so the generic factory method is looked up by name and
        // parameter types and then closed over the type.
        return typeof(FilteringFactory)
                .GetMethod(
                nameof(FilteringFactory.CreateFilterByDeviation), [
                    typeof(double),
                    typeof(FilterSelection)
                ])
            .MakeGenericMethod(type)
                .Invoke(null, [
                        Deviation,
                        getThresholdOption()
                    ]);
    }
}
