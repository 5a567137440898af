/*
 * Code-behind with no logic: the constructor only loads the control's markup.
 */
using System.Windows.Controls;

namespace GarroDex.Presentation.Views.Arm
{
    public partial class WirelessSearchNetworkView : UserControl
    {
        public WirelessSearchNetworkView()
        {
            InitializeComponent();
        }
    }
}
