/*
 * The behaviour for one mouse button. It receives down, up, drag and move events together with the
 * control size, can be interrupted, and draws a 2D overlay through Paint2D. Its calls match those
 * of IControlUIHandlers but drop the button argument.
 */
using PointsLib;
using System;
using UserInterfaceLibrary.Graphics;

namespace UserInterfaceLibrary._3DViewer.UIBehaviours
{
    public interface IMouseButtonBehaviour : IDisposable
    {
        void HandleMouseDown(I2DCoordinate position, int click_count, int control_width, int control_height);
        void HandleMouseUp(I2DCoordinate position, int click_count, int control_width, int control_height);
        void HandleMouseDragged(I2DCoordinate position, int control_width, int control_height);
        void HandleMouseMoved(I2DCoordinate position, int control_width, int control_height);
        void Interrupt();
        /// <summary>
        /// Paint2D receives the graphics context and the width and height to draw into.
        /// </summary>
        void Paint2D(IGraphics context, int width, int height);
    }
}
