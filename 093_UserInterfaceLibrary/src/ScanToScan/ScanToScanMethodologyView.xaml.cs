/*
 * Code-behind for a WPF user control; the constructor only loads the content defined in its XAML.
 */
using System.Windows;
using System.Windows.Controls;

using Utilities;

namespace UserInterfaceLibrary.ScanToScan
{    
    public partial class ScanToScanMethodologyView : UserControl
    {        
        public ScanToScanMethodologyView()
        {
            InitializeComponent();
        }
    }
}
