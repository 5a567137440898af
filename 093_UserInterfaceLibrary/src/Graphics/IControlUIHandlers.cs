/*
 * Receives raw keyboard, mouse and scroll-wheel input from a hosting control, passing Windows
 * Forms key and button values straight through. Each mouse call also carries the control's width
 * and height, so a handler can relate a pixel position to the current control size.
 */
using PointsLib;
using System.Windows.Forms;

namespace UserInterfaceLibrary.Graphics
{
    public interface IControlUIHandlers
    {
        void HandleKeyDown(Keys key);
        void HandleKeyUp(Keys key);
        /// <summary>
        /// click_count is passed on down and up events only; drag and move events carry no count.
        /// </summary>
        void HandleMouseDown(I2DCoordinate position, MouseButtons button, int click_count, int control_width, int control_height);
        void HandleMouseDragged(I2DCoordinate position, MouseButtons button, int control_width, int control_height);
        void HandleMouseMoved(I2DCoordinate position, MouseButtons button, int control_width, int control_height);
        void HandleMouseUp(I2DCoordinate position, MouseButtons button, int click_count, int control_width, int control_height);
        void HandleScrollUp(int delta);
        void HandleScrollDown(int delta);
    }
}
