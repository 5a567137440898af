/*
 * Code-behind that only loads the window's XAML-defined layout.
 */
using System.Windows;

namespace UserInterfaceLibrary.WindowServices;

public partial class YesNoConfirmationDialogControl : Window
{
    public YesNoConfirmationDialogControl()
    {
        InitializeComponent();
    }
}
