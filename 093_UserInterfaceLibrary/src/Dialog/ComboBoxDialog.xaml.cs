using System.Windows;

namespace UserInterfaceLibrary.Dialog
{
    /// <summary>
    /// Interaction logic for ComboBoxDialog.xaml
    /// </summary>
    public partial class ComboBoxDialog : Window
    {
        /// <summary>
        /// The DataContext is expected to be a ComboBoxDialogViewModel set by the caller.
        /// </summary>
        public ComboBoxDialog()
        {
            InitializeComponent();
        }
    }
}
