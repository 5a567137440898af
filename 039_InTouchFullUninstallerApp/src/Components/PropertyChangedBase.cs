using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;

namespace InTouch.FullUninstallerApp.Components
{
    /// <summary>
    /// Used to make a class notify when the value of its properties change
    /// </summary>
    public abstract class PropertyChangedBase : INotifyPropertyChanged
    {
        /// <summary>
        /// Notification is on by default; setting IsNotifying to false silences every change event.
        /// </summary>
        protected PropertyChangedBase()
        {
            IsNotifying = true;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Enables/Disables property change notification.
        /// </summary>
        public bool IsNotifying { get; set; }

        /// <summary>
        /// Raises PropertyChanged with <see cref="string.Empty"/> as property name.
        /// </summary>
        public void Refresh()
        {
            NotifyOfPropertyChange(string.Empty);
        }

        /// <summary>
        /// Raises the PropertyChanged event.
        /// </summary>
        /// <param name="propertyName">Name of the property.</param>
        public void NotifyOfPropertyChange(string propertyName = null)
        {
            if (IsNotifying && PropertyChanged != null)
            {
                OnPropertyChanged(new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// Raises the PropertyChanged event.
        /// </summary>
        /// <param name="e">The <see cref="PropertyChangedEventArgs"/> instance containing the event data.</param>
        [EditorBrowsable(EditorBrowsableState.Never)]
        private void OnPropertyChanged(PropertyChangedEventArgs e)
        {
            // Events are raised on the UI thread, so setters can be called from worker threads.
            // Without a running Application nothing is raised, and Invoke blocks the caller until
            // handlers finish.
            Application.Current?.Dispatcher?.Invoke(delegate
            {
                PropertyChanged?.Invoke(this, e);
            });
        }

        /// <summary>
        /// Sets the old value to the new value.
        /// Automatically raises the PropertyChanged event if the value was changed.
        /// </summary>
        /// <typeparam name="T">The type of property.</typeparam>
        /// <param name="oldValue">The old value.</param>
        /// <param name="newValue">The new value.</param>
        /// <param name="propertyName">Name of the property to use when notifying listeners.</param>
        /// <returns><c>true</c> if the value has been changed, <c>false</c> if the value stays the same.</returns>
        public bool Set<T>(ref T oldValue, T newValue, string propertyName = null)
        {
            // Equal values return early without raising an event, so rebinding the same value
            // costs nothing.
            if (EqualityComparer<T>.Default.Equals(oldValue, newValue))
            {
                return false;
            }

            oldValue = newValue;
            // With no name given, an empty name is raised, which WPF treats as every property
            // changing.
            NotifyOfPropertyChange(propertyName ?? string.Empty);

            return true;
        }
    }
}
