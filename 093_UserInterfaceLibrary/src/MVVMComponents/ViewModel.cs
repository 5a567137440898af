namespace UserInterfaceLibrary.MVVMComponents
{
    using System.ComponentModel;
    using System.Linq.Expressions;
    using System.Runtime.CompilerServices;

    /// <summary>
    /// Base view model to allow automatic notification of UI change events
    /// </summary>
    public abstract class ViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// An event that is raised whenever a property value changes.
        /// </summary>
        public event PropertyChangedEventHandler? PropertyChanged;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="logProperties">Whether the properties of this instance, annotated as loggable, should be logged when changed</param>
        public ViewModel(bool logProperties = false)
        {
            if (logProperties)
            {
                // The logger is hooked only when asked for, so properties marked loggable are
                // written on every change notice.
                PropertyChanged += LoggablePropertyAttribute.LogValue;
            }
        }

        /// <summary>
        /// Destructor, included to remove any property changed event handlers to avoid memory issues.
        /// </summary>
        ~ViewModel()
        {
            PropertyChanged -= LoggablePropertyAttribute.LogValue;
        }


        /// <summary>
        /// A method to invoke the PropertyChanged event and notify the UI / application that a property has changed.
        /// </summary>
        /// <param name="property_name"></param>
        protected void notifyPropertyChanged([CallerMemberName] string property_name = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(property_name));
        }

        /// <summary>
        /// A generic method that uses reflection to include the name of the property
        /// in its call to notify that a property update has occurred
        /// </summary>
        /// <typeparam name="T">The return type of the property.</typeparam>
        /// <param name="expression">An anonymous function that returns the property being updated.</param>
        protected void notifyPropertyChanged<T>(Expression<Func<T>> expression)
        {
            // The lambda body must be a member access such as () => Name; any other shape fails
            // the cast and throws.
            MemberExpression memberExpression = (MemberExpression)expression.Body;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(memberExpression.Member.Name));
        }
    }
}
