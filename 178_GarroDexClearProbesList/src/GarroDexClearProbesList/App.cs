using System.Windows;

namespace GarroDexClearProbesList
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
        /// <summary>
        /// Loads App.xaml, which creates the bootstrapper as a resource.
        /// </summary>
        public App()
        {
            InitializeComponent();
        }
    }
}
