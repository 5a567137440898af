namespace GarroDex.DialogsHost
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : System.Windows.Application
    {
        public App()
        {
            // Loads App.xaml, which sets no StartupUri, so no window opens.
            InitializeComponent();
        }
    }
}
