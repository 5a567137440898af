/*
 * Code-behind for the bundle apps selector page; it only loads its XAML.
 */
using System.Windows.Controls;

namespace InTouch.Bootstrap.Components.Wizard.Pages;

public partial class BundleAppsSelectorView : UserControl
{
    public BundleAppsSelectorView()
    {
        InitializeComponent();
    }
}
