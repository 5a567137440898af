/*
 * Holds the bindable state of one process phase: a numeric id, its text and whether it is
 * selected. Every setter uses a Set helper that raises PropertyChanged only when the stored value
 * differs.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace Velnonor.Ux.ViewModels
{
    /// <summary>
    /// One phase of a multi-step process (overview, execution, results) and whether it is the
    /// current one.
    /// </summary>
    public class ProcessPhaseItemViewModel : INotifyPropertyChanged
    {
        private int _id;
        private string _description;
        private bool _isSelected;

        public event PropertyChangedEventHandler PropertyChanged;

        public int Id
        {
            get { return _id; }
            set { Set(ref _id, value); }
        }

        public string Description
        {
            get { return _description; }
            set { Set(ref _description, value); }
        }

        public bool IsSelected
        {
            get { return _isSelected; }
            set { Set(ref _isSelected, value); }
        }

        private void Set<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
        {
            // Boxed Equals compares the int and bool by value, so assigning the same Id or
            // IsSelected again raises no event.
            if (Equals(field, value))
            {
                return;
            }

            field = value;
            // The property name comes from CallerMemberName, so the event names the setter that
            // called Set.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
