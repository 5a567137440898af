/*
 * Main window code-behind. It loads its XAML and binds it to a main view-model built from the
 * launcher file path, which may be empty.
 */
using System.Windows;
using System.Windows.Controls;
using GarviTor.Tools.A2CViewer.ViewModels;
using GarviTor.Utilities;

namespace GarviTor.Tools.A2CViewer.Views
{
    public partial class A2CViewerMainView : Window
    {
        public A2CViewerMainView(string launcherFile)
        {
            InitializeComponent();
            DataContext = new A2CViewerMainViewModel(launcherFile);
        }
    }

}
