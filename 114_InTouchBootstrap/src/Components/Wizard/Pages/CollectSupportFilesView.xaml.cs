/*
 * Code-behind for the support-file collection dialog; it only loads the XAML-defined content.
 */
using System.Windows.Controls;
using VELNONOR.Presentation.Controls;

namespace InTouch.Bootstrap.Components.Wizard.Pages
{
    /// <summary>
    /// Interaction logic for CollectSupportFilesView.xaml
    /// </summary>
    public partial class CollectSupportFilesView : Dialog
    {
        public CollectSupportFilesView()
        {
            InitializeComponent();
        }
    }
}
