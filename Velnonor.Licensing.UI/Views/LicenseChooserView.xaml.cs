/*
 * Code-behind of the licence chooser window; it only loads its markup.
 */
using System.Windows;

namespace Velnonor.Licensing.UI.Views
{
    public partial class LicenseChooserView : Window
    {
        public LicenseChooserView()
        {
            InitializeComponent();
        }
    }
}
