/*
 * Code-behind for the EULA page view, which only loads its XAML-defined content.
 */
using System.Windows.Controls;

namespace InTouch.Bootstrap.Components.Wizard.Pages;

public partial class EulaView : UserControl
{
    public EulaView() => InitializeComponent();
}
