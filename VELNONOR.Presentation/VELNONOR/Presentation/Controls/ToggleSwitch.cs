using System.Windows.Controls.Primitives;

namespace VELNONOR.Presentation.Controls
{
    /// <summary>
    /// An on/off switch; <c>IsChecked</c> is its state.
    /// </summary>
    public class ToggleSwitch : ToggleButton
    {
    }
}
