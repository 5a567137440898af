/*
 * ToggleButton subclass that adds nothing beyond an empty constructor.
 */
using System.Windows.Controls.Primitives;

namespace UserInterfaceLibrary.CustomWPFControls
{
    public class SliderToggleButton : ToggleButton
    {
        public SliderToggleButton()
        {
        }
    }
}
