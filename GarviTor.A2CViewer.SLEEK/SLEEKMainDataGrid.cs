using System.Windows.Controls;

namespace GarviTor.A2CViewer.SLEEK
{
    /// <summary>
    /// Main panel of a screen: holds the screen's content on the skin's window background.
    /// </summary>
    public class SLEEKMainDataGrid : ContentControl
    {
        public SLEEKMainDataGrid()
        {
            SetResourceReference(BackgroundProperty, "WindowBackground");
        }
    }
}
