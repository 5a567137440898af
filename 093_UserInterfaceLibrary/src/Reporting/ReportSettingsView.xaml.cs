/*
 * Code-behind for the report settings user control; it only loads the XAML layout.
 */
using System.Windows;
using System.Windows.Controls;
using UtilitiesLib.Extensions;

namespace UserInterfaceLibrary.Reporting
{
    /// <summary>
    /// Interaction logic for ReportSettingsView.xaml
    /// </summary>
    public partial class ReportSettingsView : UserControl
    {

        public ReportSettingsView()
        {
            this.InitializeComponent();       
        }
    }
}
