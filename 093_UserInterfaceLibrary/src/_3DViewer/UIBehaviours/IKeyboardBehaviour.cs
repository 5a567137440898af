/*
 * Handles key down and key up events, taking Windows Forms Keys values.
 */
using System.Windows.Forms;

namespace UserInterfaceLibrary._3DViewer.UIBehaviours
{
    public interface IKeyboardBehaviour
    {
        void HandleKeyDown(Keys key);
        void HandleKeyUp(Keys key);
    }
}
