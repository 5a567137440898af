using System.Windows.Forms;
using UserInterfaceLibrary.Graphics;

namespace UserInterfaceLibrary._3DViewer.UIBehaviours
{
    /// <summary>
    /// A keyboard behaviour that does nothing...
    /// </summary>
    class NoBehaviourKeyboardBehaviour : IKeyboardBehaviour
    {
        /// <summary>
        /// Default Constructor
        /// </summary>
        public NoBehaviourKeyboardBehaviour()
        {
        }

        /// <summary>
        /// Keys are ignored; this exists so a viewer always has some keyboard behaviour.
        /// </summary>
        public void HandleKeyDown(Keys key)
        {
        }

        /// <summary>
        /// Ignored, like key down.
        /// </summary>
        public void HandleKeyUp(Keys key)
        {
        }
    }
}
