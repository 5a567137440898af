/*
 * Holds the status text of the perpetual progress window and raises a change notification on every
 * assignment, so the bound window shows each new status.
 */
using UserInterfaceLibrary.MVVMComponents;

namespace UserInterfaceLibrary.WindowServices
{
    internal class PerpetualProgressDialogViewModel : ViewModel
    {
        private string m_Status;

        public string Status
        {
            get => this.m_Status;
            set
            {
                this.m_Status = value;
                this.notifyPropertyChanged("Status");
            }
        }

        /// <summary>
        /// Passes false to the ViewModel base, as the other dialog view models here do.
        /// </summary>
        public PerpetualProgressDialogViewModel(string status)
          : base(false)
        {
            this.Status = status;
            this.notifyPropertyChanged("Status");
        }
    }
}
