/*
 * Holds the bindable state of one breadcrumb step. Each property setter goes through a shared Set
 * helper that stores the value and raises PropertyChanged only when the value actually changes.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows.Input;

namespace Velnonor.Ux.DataModels
{
    /// <summary>
    /// One step of a BreadCrumbControl: its text, tooltip, the command run when it is chosen and
    /// whether it is the current step.
    /// </summary>
    public class BreadCrumbItem : INotifyPropertyChanged
    {
        private string _description;
        private string _toolTip;
        private ICommand _command;
        private bool _isChecked;

        public event PropertyChangedEventHandler PropertyChanged;

        public string Description
        {
            get { return _description; }
            set { Set(ref _description, value); }
        }

        public string ToolTip
        {
            get { return _toolTip; }
            set { Set(ref _toolTip, value); }
        }

        public ICommand Command
        {
            get { return _command; }
            set { Set(ref _command, value); }
        }

        public bool IsChecked
        {
            get { return _isChecked; }
            set { Set(ref _isChecked, value); }
        }

        private void Set<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
        {
            // Object.Equals compares strings and bools by value and commands by their own
            // equality. An equal assignment returns early, so bindings are not refreshed for
            // nothing.
            if (Equals(field, value))
            {
                return;
            }

            field = value;
            // CallerMemberName supplies the calling setter's name, so assigning IsChecked raises
            // PropertyChanged for "IsChecked".
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
