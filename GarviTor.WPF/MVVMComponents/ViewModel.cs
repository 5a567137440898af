using System.ComponentModel;

namespace GarviTor.WPF.MVVMComponents
{
    /// <summary>
    /// Base of the view models: property change notices for the bound views.
    /// </summary>
    public abstract class ViewModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected void NotifyPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
