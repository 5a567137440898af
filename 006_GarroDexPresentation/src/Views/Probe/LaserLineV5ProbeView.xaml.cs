using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace GarroDex.Presentation.Views.Probe
{
    public partial class LaserLineV5ProbeView : UserControl
    {
        public LaserLineV5ProbeView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The room the preview has goes to the model's command in the area's Tag, which sizes the
        /// probe's preview image to it.
        /// </summary>
        private void OnPreviewAreaSizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (e.NewSize.Width > 0 && e.NewSize.Height > 0)
            {
                (((FrameworkElement)sender).Tag as ICommand)?.Execute(e.NewSize);
            }
        }
    }
}
