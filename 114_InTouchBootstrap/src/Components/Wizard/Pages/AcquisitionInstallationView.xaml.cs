/*
 * Code-behind for the acquisition and installation page; the constructor only loads its XAML
 * layout.
 */
using System.Windows.Controls;

namespace InTouch.Bootstrap.Components.Wizard.Pages;

public partial class AcquisitionInstallationView : UserControl
{
    public AcquisitionInstallationView()
    {
        InitializeComponent();
    }
}
