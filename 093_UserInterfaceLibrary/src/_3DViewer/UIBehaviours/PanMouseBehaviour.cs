/*
 * Pans the camera by the mouse movement between successive drag events, scaled by a sensitivity
 * factor that is 0.1 unless another value is given, and repaints the view on release.
 */
using System;
using OpenTK.Mathematics;
using PointsLib;
using UserInterfaceLibrary.Graphics;

namespace UserInterfaceLibrary._3DViewer.UIBehaviours
{
    public class PanMouseBehaviour : IMouseButtonBehaviour
    {
        readonly Double m_PanSensitivity;
        private readonly IViewable<IViewModel> m_view;
        I2DCoordinate m_DownPosition;

        internal PanMouseBehaviour(IViewable<IViewModel> view, double sensitivity = 0.1)
        {
            m_view = view ?? throw new ArgumentNullException("view");
            m_PanSensitivity = sensitivity;
        }

        /// <summary>
        /// Handles the mouse button being clicked on the device.
        /// </summary>
        /// <param name="position"></param>
        /// <param name="clickCount"></param>
        public void HandleMouseDown(I2DCoordinate position, int clickCount, int controlWidth, int controlHeight)
        {
            m_DownPosition = position;
        }

        /// <summary>
        /// Handles the pan behaviour.
        /// </summary>
        /// <param name="position"></param>
        public void HandleMouseDragged(I2DCoordinate position, int controlWidth, int controlHeight)
        {
            if (position == null) throw new ArgumentNullException("position");
            // If no press was seen, the first drag pans by zero. The stored position is replaced
            // after every drag, so each delta is measured from the previous event.
            m_DownPosition = m_DownPosition ?? position;
            double delta_x = position.X - m_DownPosition.X;
            double delta_y = position.Y - m_DownPosition.Y;

            // Vertical movement is passed first. Example: sensitivity 0.1, previous (100,50),
            // current (110,45): delta_x 10, delta_y -5, giving Pan(-0.5, 1.0).
            m_view.Camera.Pan(delta_y * m_PanSensitivity, delta_x * m_PanSensitivity);

            m_DownPosition = position;
        }

        public void HandleMouseUp(I2DCoordinate position, int clickCount, int controlWidth, int controlHeight)
        {
            m_view.Paint(false);
        }

        public void HandleMouseMoved(I2DCoordinate position, int controlWidth, int controlHeight)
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

        public void Dispose()
        {
            //  nothing here....
        }
    }
}
