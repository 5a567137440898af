using System.Windows.Controls;

namespace InTouch.Bootstrap.Components.Wizard.Pages;
/// <summary>
/// Interaction logic for UninstallResultView.xaml
/// </summary>
public partial class UninstallResultView : UserControl
{
    /// <summary>
    /// Loads the XAML-defined layout.
    /// </summary>
    public UninstallResultView()
    {
        InitializeComponent();
    }
}
