using System.Reflection;
using System.Windows.Controls;
using PointsLib;
using PointsLib.Filtering;

namespace UserInterfaceLibrary.Filtering;

/// <summary>
/// Defines a factory for creating filtering controls
/// </summary>
public static class FilteringControlFactory
{
    /// <summary>
    /// Built lazily on first use by scanning this assembly; stays null until then.
    /// </summary>
    private static Dictionary<string, Type>? _type_mapping = null;

    /// <summary>
    /// Accesses the static type mapping for filtering controls
    /// </summary>
    private static Dictionary<string, Type> typeMapping
    {
        get
        {
            if (_type_mapping == null)
            {
                generateTypeDictionary();
            }

            // generateTypeDictionary assigns the field through the setter, so it is no longer null
            // here.
            return _type_mapping;
        }
        set => _type_mapping = value;
    }

    /// <summary>
    /// Returns an IEnumerable containing the names of the filter controls currently supported by this UI Library
    /// </summary>
    public static IEnumerable<string> FilterNames => typeMapping.Keys.OrderBy(kvp => kvp.ToLowerInvariant());

    /// <summary>
    /// This function returns filters that support a generic argument type by checking it against the FilteringController for the filter 
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <returns></returns>
    public static IEnumerable<string> GetFilterNamesSupportingCoordinate<T>() where T : I3DCoordinate
    {
        // A filter counts as supporting T when its view model can build a filter for T; an
        // ArgumentException from creation means it cannot. This builds one throwaway control per
        // registered filter.
        return typeMapping.Where(kvp => {
            try
            {
                var control = CreateFilterControlFromName(kvp.Key) as IFilterControl;
                control.FilterViewModel.CreateFilter<T>();
            } catch (ArgumentException)
            {
                return false;
            }

            return true;
        }).Select(kvp => kvp.Key);
    }

    /// <summary>
    /// Creates the filtering component that corresponds to the supplied name
    /// </summary>
    /// <param name="name"></param>
    /// <returns></returns>
    public static UserControl? CreateFilterControlFromName(string name)
    {
        if (_type_mapping == null)
        {
            generateTypeDictionary();
        }

        // Every registered control needs a public parameterless constructor; an unknown name
        // throws KeyNotFoundException.
        var filter_view_ctor = _type_mapping[name].GetConstructor(new Type[] { });
        return filter_view_ctor.Invoke(new object[] {}) as UserControl;
    }

    /// <summary>
    /// Creates a modal filtering window that permits the user to edit the supplies IFilterProvider
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <param name="filter_provider"></param>
    /// <returns></returns>
    public static FilteringWindow CreateFilterControlWindow<T>(IFilterProvider<T> filter_provider) where T : I3DCoordinate
    {
        var filter_vm = new FilteringControlViewModel<T>(filter_provider);
        var filter_wnd = new FilteringWindow();
        // The view model is set on the inner control, not on the window.
        filter_wnd.filtering_control.DataContext = filter_vm;
        return filter_wnd;
    }

    /// <summary>
    /// This function regenerates the mapping of controls with the IFilterControlFactory
    /// </summary>
    private static void generateTypeDictionary()
    {
        // Collects types in this assembly that carry a filtering attribute and implement
        // IFilterControl, keyed by FilterName; two types with the same name make ToDictionary
        // throw.
        typeMapping = Assembly
            .GetExecutingAssembly()
            .GetTypes()
            .Where(tp => tp.IsDefined(typeof(FilteringMethodologyControlAttribute), true) && tp.GetInterfaces().Contains(typeof(IFilterControl)))
            .Select(tp => new
            {
                FilterType = (tp.GetCustomAttributes(typeof(FilteringMethodologyControlAttribute), true).FirstOrDefault() as FilteringMethodologyControlAttribute).FilterName,
                ControlType = tp,
            }).ToDictionary(kvp => kvp.FilterType, kvp => kvp.ControlType);
    }
}
