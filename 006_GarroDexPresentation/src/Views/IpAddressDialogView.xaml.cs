/*
 * Dialog view that gives IpAddressControl keyboard focus once the view has loaded.
 */
using System.Windows;
using System.Windows.Controls;

namespace GarroDex.Presentation.Views
{
    public partial class IpAddressDialogView : UserControl
    {
        public IpAddressDialogView()
        {
            InitializeComponent();
            Loaded += (sender, args) => { IpAddressControl.Focus(); };
        }
    }
}
