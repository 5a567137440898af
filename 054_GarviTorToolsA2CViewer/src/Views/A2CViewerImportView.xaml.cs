/*
 * Code-behind for the import user control; it only loads its XAML.
 */
using System.Windows;
using System.Windows.Controls;

namespace GarviTor.Tools.A2CViewer.Views
{
    public partial class A2CViewerImportView : UserControl
    {
        public A2CViewerImportView()
        {
            InitializeComponent();
        }
    }

}
