using System.Windows;
using System.Windows.Controls;
using GarroDex.Presentation.Interfaces;
using GarroDex.Presentation.ViewModels.Prompts;

namespace GarroDex.Presentation.Views.Prompts
{
    /// <summary>
    /// A prompt's message and its answer buttons; each button answers with the result in its Tag.
    /// </summary>
    public partial class PromptView : UserControl
    {
        public PromptView()
        {
            InitializeComponent();
        }

        private void OnButtonClick(object sender, RoutedEventArgs e)
        {
            (DataContext as PromptViewModel)?.ButtonClickHandler((PromptResult)((Button)sender).Tag);
        }
    }
}
