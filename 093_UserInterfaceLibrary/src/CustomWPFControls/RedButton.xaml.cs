/*
 * Button subclass that adds nothing beyond an empty constructor.
 */
using System.Windows.Controls;

namespace UserInterfaceLibrary.CustomWPFControls
{
    public class RedButton : Button
    {
        public RedButton()
        {
        }
    }
}
