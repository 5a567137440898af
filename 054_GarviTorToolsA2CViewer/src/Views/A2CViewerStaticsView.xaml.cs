/*
 * Code-behind for the statics user control; it only loads its XAML content.
 */
using System.Windows;
using System.Windows.Controls;
using GarviTor.Spatial;

namespace GarviTor.Tools.A2CViewer.Views
{
    public partial class A2CViewerStaticsView : UserControl
    {
        public A2CViewerStaticsView()
        {
            InitializeComponent();
        }
    }

}
