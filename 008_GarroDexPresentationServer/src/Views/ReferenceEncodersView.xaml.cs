using System.Windows.Controls;

namespace GarroDex.Presentation.Server.Views
{
    /// <summary>
    /// The encoder referencing dialog: each encoder's state and the arm's warnings.
    /// </summary>
    public partial class ReferenceEncodersView : UserControl
    {
        public ReferenceEncodersView()
        {
            InitializeComponent();
        }
    }
}
