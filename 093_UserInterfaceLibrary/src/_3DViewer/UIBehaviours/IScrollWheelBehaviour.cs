/*
 * Scroll-wheel behaviour taking up and down deltas, with the same Interrupt and Paint2D calls as a
 * mouse button behaviour.
 */
using UserInterfaceLibrary.Graphics;

namespace UserInterfaceLibrary._3DViewer.UIBehaviours
{
    public interface IScrollWheelBehaviour
    {
        void HandleScrollUp(int delta);
        void HandleScrollDown(int delta);
        void Interrupt();
        void Paint2D(IGraphics context, int width, int height);
    }
}
