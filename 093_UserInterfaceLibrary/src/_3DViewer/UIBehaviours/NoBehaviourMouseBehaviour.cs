using UserInterfaceLibrary.Graphics;
using PointsLib;

namespace UserInterfaceLibrary._3DViewer.UIBehaviours
{
    /// <summary>
    /// A mouse behaviour that does nothing...
    /// </summary>
    class NoBehaviourMouseBehaviour : IMouseButtonBehaviour
    {
        /// <summary>
        /// A null-object behaviour; every handler is empty so callers never need a null check.
        /// </summary>
        public NoBehaviourMouseBehaviour()
        {
            // nothing here...
        }

        /// <summary>
        /// Handles mouse down events...
        /// </summary>
        /// <param name="position"></param>
        /// <param name="click_count"></param>
        /// <param name="control_width"></param>
        /// <param name="control_height"></param>
        public void HandleMouseDown(I2DCoordinate position, int click_count, int control_width, int control_height)
        {
            // nothing here...
        }

        /// <summary>
        /// Handles dragging events...
        /// </summary>
        /// <param name="position"></param>
        /// <param name="control_width"></param>
        /// <param name="control_height"></param>
        public void HandleMouseDragged(I2DCoordinate position, int control_width, int control_height)
        {
            // nothing here...
        }

        /// <summary>
        /// Release is ignored, like every other event here.
        /// </summary>
        public void HandleMouseUp(I2DCoordinate position, int click_count, int control_width, int control_height)
        {
            // nothing here...
        }

        public void HandleMouseMoved(I2DCoordinate position, int control_width, int control_height)
        {
            // nothing here...
        }

        public void Interrupt()
        {
            // nothing here...
        }

        public void Paint2D(IGraphics context, int width, int height)
        {
            // nothing here...
        }

        /// <summary>
        /// Holds no resources, so there is nothing to release.
        /// </summary>
        public void Dispose()
        {
        }
    }
}
