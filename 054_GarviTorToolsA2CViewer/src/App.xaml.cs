/*
 * Starts the application with the light skin and opens the main window as a modal dialog. The
 * first command-line argument, if there is one, is passed as the launcher file. The app shuts down
 * once that window closes.
 */
using GarviTor.WPF;
using GarviTor.WPF.Styles;

namespace GarviTor.Tools.A2CViewer
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : GarviTorApp
    {
        private static readonly A2CViewerAppInfo s_AppInfo = new A2CViewerAppInfo();

        public App() : base(s_AppInfo)
        {
            // The skin is chosen in the constructor, so it is set before OnStartup creates any
            // window.
            SkinResourceDictionary.SelectedSkin = SkinResourceDictionary.Skin.Light;
        }

        protected override void OnStartup(System.Windows.StartupEventArgs e)
        {
            base.OnStartup(e);
            // With no arguments the main view receives an empty path rather than null.
            string launcherFile = string.Empty;
            if(e.Args.Length > 0)
            {
                launcherFile = e.Args[0];
            }
            new Views.A2CViewerMainView(launcherFile).ShowDialog();
            // ShowDialog blocks until the main window closes, so Shutdown then ends the process.
            Shutdown();
        }
    }
}
