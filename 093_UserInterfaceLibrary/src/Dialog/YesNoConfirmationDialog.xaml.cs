using System.Windows;

namespace UserInterfaceLibrary.Dialog
{
    /// <summary>
    /// Interaction logic for YesNoConfirmationDialog.xaml
    /// </summary>
    public partial class YesNoConfirmationDialog : WindowWithoutControls
    {
        #region CONSTRUCTORS

        /// <summary>
        /// Creates a new YesNoConfirmationDialog.
        /// </summary>
        public YesNoConfirmationDialog(string message)
        {
            InitializeComponent();
            // txtMessage is a Content control, so the message is shown as plain text.
            txtMessage.Content = message;
        }

        #endregion CONSTRUCTORS

        #region PUBLIC PROPERTIES

        /// <summary>
        /// Indicates the user response.
        /// </summary>
        public bool Result { get; private set; }

        #endregion PUBLIC PROPERTIES

        #region PRIVATE METHODS

        /// <summary>
        /// Sets Result to true when the Yes button is clicked.
        /// </summary>
        private void YesClick(object sender, RoutedEventArgs e)
        {
            Result = true;
            Close();
        }

        /// <summary>
        /// Sets Result to false when the No button is clicked.
        /// </summary>
        private void NoClick(object sender, RoutedEventArgs e)
        {
            Result = false;
            Close();
        }

        #endregion PRIVATE METHODS
    }
}
