using System.Windows.Controls;

namespace InTouch.Bootstrap.Components.Wizard.Pages;
/// <summary>
/// Interaction logic for UninstallView.xaml
/// </summary>
public partial class UninstallView : UserControl
{
    /// <summary>
    /// Loads the XAML-defined layout.
    /// </summary>
    public UninstallView()
    {
        InitializeComponent();
    }
}
