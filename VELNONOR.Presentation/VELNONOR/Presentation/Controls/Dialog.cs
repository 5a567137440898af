using System.Windows;

namespace VELNONOR.Presentation.Controls
{
    /// <summary>
    /// A window shown over its owner: centred on it, sized to its content, not in the task bar.
    /// </summary>
    public class Dialog : Window
    {
        public Dialog()
        {
            WindowStartupLocation = WindowStartupLocation.CenterOwner;
            SizeToContent = SizeToContent.WidthAndHeight;
            ResizeMode = ResizeMode.NoResize;
            ShowInTaskbar = false;
        }
    }
}
