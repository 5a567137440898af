namespace UserInterfaceLibrary.Filtering;

/// <summary>
/// Marks IFilterControl controls with the corresponding filtering method supplied
/// </summary>
public abstract class FilteringMethodologyControlAttribute : Attribute
{
    /// <summary>
    /// Gets the name of the filter that the tagged IFilterControl creates
    /// </summary>
    public abstract string FilterName { get; }

    /// <summary>
    /// Returns the localisation string for the filter control
    /// </summary>
    protected string filterLocalisationString { get; private set; }

    /// <summary>
    /// The key string is kept as given; subclasses decide how FilterName is derived from it.
    /// </summary>
    protected FilteringMethodologyControlAttribute(string filter_loc) 
    {
        filterLocalisationString = filter_loc;
    }
}

/// <summary>
/// Marks IFilterControl controls with the corresponding filtering method supplied
/// </summary>
public class UILibFilteringMethodologyControlAttribute : FilteringMethodologyControlAttribute
{
    /// <inheritdoc/>
    public override string FilterName => filterLocalisationString;

    /// <summary>
    /// The argument is checked after the base constructor has already stored it.
    /// </summary>
    public UILibFilteringMethodologyControlAttribute(string filter_loc) : base(filter_loc) 
    {
        if (filter_loc == null)
        {
            throw new ArgumentNullException(nameof(filter_loc));
        }
    }
}
