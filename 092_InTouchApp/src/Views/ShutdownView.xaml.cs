namespace InTouch.App.Views
{
    using System.Windows.Controls;

    /// <summary>
    /// Interaction logic for ShutdownView.xaml
    /// </summary>
    public partial class ShutdownView : UserControl
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ShutdownView" /> class.
        /// </summary>
        public ShutdownView()
        {
            // Loads the XAML-defined content for this empty view.
            this.InitializeComponent();
        }
    }
}
