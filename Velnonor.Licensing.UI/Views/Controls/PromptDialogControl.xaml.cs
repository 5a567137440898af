using System.Windows;

namespace Velnonor.Licensing.UI.Views.Controls
{
    /// <summary>
    /// A message of the licensing service; either button closes it.
    /// </summary>
    public partial class PromptDialogControl : Window
    {
        public PromptDialogControl()
        {
            InitializeComponent();
        }

        private void OnCloseClick(object sender, RoutedEventArgs e) => Close();
    }
}
