/*
 * Code-behind for the A2C configuration user control; it only loads its XAML content.
 */
using System.Windows;
using System.Windows.Controls;
using GarviTor.Utilities.FileHandling;

namespace GarviTor.Tools.A2CViewer.Views
{
    public partial class A2CViewerA2CConfigView : UserControl
    {
        public A2CViewerA2CConfigView()
        {
            InitializeComponent();
        }
    }

}
