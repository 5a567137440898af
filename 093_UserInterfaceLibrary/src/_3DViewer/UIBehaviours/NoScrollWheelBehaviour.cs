using UserInterfaceLibrary.Graphics;

namespace UserInterfaceLibrary._3DViewer.UIBehaviours
{
    /// <summary>
    /// A scroll wheel behaviour that does nothing...
    /// </summary>
    class NoScrollWheelBehaviour : IScrollWheelBehaviour
    {
        /// <summary>
        /// A null-object wheel behaviour so the viewer always has one to call.
        /// </summary>
        public NoScrollWheelBehaviour()
        {
        }

        /// <summary>
        /// The scroll amount is ignored in both directions.
        /// </summary>
        public void HandleScrollDown(int delta)
        {
            // nothing here
        }

        public void HandleScrollUp(int delta)
        {
            // nothing here
        }

        public void Interrupt()
        {
            // nothing here
        }

        /// <summary>
        /// Draws no overlay.
        /// </summary>
        public void Paint2D(IGraphics graphics, int width, int height)
        {
            // nothing here.
        }
    }
}
