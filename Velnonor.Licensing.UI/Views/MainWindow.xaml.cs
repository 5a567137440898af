/*
 * Code-behind of the main window; it only loads its markup.
 */
using System.Windows;

namespace Velnonor.Licensing.UI.Views
{
    public partial class MainWindow : Window
    {
        public MainWindow()
        {
            InitializeComponent();
        }
    }
}
