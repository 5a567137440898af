namespace VELNONOR.Presentation.Controls
{
    /// <summary>
    /// The suite's application window. It is a plain WPF window: the look comes from the theme
    /// <see cref="ThemeManager"/> merges into the application resources.
    /// </summary>
    public class Window : System.Windows.Window
    {
    }
}
