/*
 * Code-behind for the setup runner view; it only loads its XAML.
 */
using System.Windows.Controls;

namespace InTouch.Bootstrap.Components.Runner;
public partial class SetupRunnerView : UserControl
{
    public SetupRunnerView()
    {
        InitializeComponent();
    }
}
