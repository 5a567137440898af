namespace InTouch.App.Views
{
    using System.Windows.Controls;

    /// <summary>
    /// Interaction logic for HealingEnableView.xaml
    /// </summary>
    public partial class HealingEnableView : UserControl
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="HealingEnableView" /> class.
        /// </summary>
        public HealingEnableView()
        {
            // Loads the XAML-defined content for this empty view.
            this.InitializeComponent();
        }
    }
}
