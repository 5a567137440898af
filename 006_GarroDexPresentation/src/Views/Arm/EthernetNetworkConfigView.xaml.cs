/*
 * No behaviour here: the constructor only builds the control from its markup.
 */
using System.Windows.Controls;

namespace GarroDex.Presentation.Views.Arm
{
    public partial class EthernetNetworkConfigView : UserControl
    {
        public EthernetNetworkConfigView()
        {
            InitializeComponent();
        }
    }
}
