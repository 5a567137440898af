/*
 * Base for bindable objects. It raises PropertyChanged only while IsNotifying is on and sends each
 * event through the WPF application dispatcher. Set stores a new value and notifies only when that
 * value differs.
 */
using System.ComponentModel;
using System.Windows;

namespace InTouch.Bootstrap.WPF;

public class PropertyChangedBase : INotifyPropertyChanged
{
    public PropertyChangedBase() => IsNotifying = true;

    public virtual event PropertyChangedEventHandler? PropertyChanged;

    public virtual bool IsNotifying { get; set; }

    /// <summary>
    /// An empty property name tells WPF bindings that every property changed.
    /// </summary>
    public virtual void Refresh() => NotifyOfPropertyChange(string.Empty);

    /// <summary>
    /// A null name, as sent by the parameterless call, is read by WPF bindings like an empty one,
    /// meaning all properties.
    /// </summary>
    public virtual void NotifyOfPropertyChange(string? propertyName = null)
    {
        if (IsNotifying && PropertyChanged != null)
            OnPropertyChanged(new PropertyChangedEventArgs(propertyName));
    }

    /// <summary>
    /// Raises the change of the property the expression names, e.g. <c>() => Name</c>.
    /// </summary>
    public void NotifyOfPropertyChange<TProperty>(System.Linq.Expressions.Expression<Func<TProperty>> property) =>
        NotifyOfPropertyChange(((System.Linq.Expressions.MemberExpression)property.Body).Member.Name);

    [EditorBrowsable(EditorBrowsableState.Never)]
    protected void OnPropertyChanged(PropertyChangedEventArgs e)
    {
        // Invoke runs the handlers synchronously on the UI thread; with no current Application the
        // event is not raised.
        Application.Current?.Dispatcher?.Invoke(() =>
        {
            PropertyChanged?.Invoke(this, e);
        });
    }

    public virtual bool Set<T>(ref T oldValue, T newValue, string? propertyName = null)
    {
        // Uses default equality, so assigning an equal value neither stores it nor notifies, and
        // returns false.
        if (!EqualityComparer<T>.Default.Equals(oldValue, newValue))
        {
            oldValue = newValue;
            NotifyOfPropertyChange(propertyName ?? string.Empty);
            return true;
        }

        return false;
    }
}
