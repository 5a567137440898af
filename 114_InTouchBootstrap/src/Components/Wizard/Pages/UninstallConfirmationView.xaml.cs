using System.Windows.Controls;

namespace InTouch.Bootstrap.Components.Wizard.Pages;
/// <summary>
/// Interaction logic for UninstallConfirmationView.xaml
/// </summary>
public partial class UninstallConfirmationView : UserControl
{
    /// <summary>
    /// Loads the XAML-defined layout.
    /// </summary>
    public UninstallConfirmationView()
    {
        InitializeComponent();
    }
}
