using System.Windows;

namespace UserInterfaceLibrary.WindowServices
{
    /// <summary>
    /// The about screen: product image, version, licences and the licence agreement link.
    /// </summary>
    public partial class AboutScreenView : Window
    {
        public AboutScreenView()
        {
            InitializeComponent();
        }
    }
}
