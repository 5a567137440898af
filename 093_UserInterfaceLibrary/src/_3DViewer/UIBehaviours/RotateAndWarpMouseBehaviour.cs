using System;

using MathsLib;

using PointsLib;

using UserInterfaceLibrary.Graphics;

namespace UserInterfaceLibrary._3DViewer.UIBehaviours
{
    /// <summary>
    /// Defines a behaviour for rotation using the mouse click.
    /// </summary>
    public class RotateAndWarpMouseBehaviour : IMouseButtonBehaviour
    {
        /// <summary>
        /// The min distance of a mouse move for rotation to be effected.
        /// </summary>
        /// <remarks>
        /// This small value avoids very slight movements being interpreted as rotation.
        /// </remarks>
        private const int s_MinMouseMoveRotation = 2;

        /// <summary>
        /// The <see cref="IViewable"/> in use.
        /// </summary>
        private readonly IViewable<ITranslatableViewModel> m_view;

        /// <summary>
        /// Initialises a new instance of the <see cref="RotateAndWarpMouseBehaviour"/> class.
        /// </summary>
        /// <param name="view">The <see cref="IViewable"/>.</param>
        internal RotateAndWarpMouseBehaviour(IViewable<ITranslatableViewModel> view)
        {
            m_view = view ?? throw new ArgumentNullException(nameof(view));
        }

        /// <inheritdoc />
        public void HandleMouseMoved(I2DCoordinate position, int controlWidth, int controlHeight)
        {
        }

        /// <summary>
        /// The z part of world up at press time. It scales and may reverse the horizontal drag so
        /// rotation follows the camera's up direction.
        /// </summary>
        private double m_DownZHat;

        /// <inheritdoc />
        /// <remarks>Double clicking sets the view position to centrep on the click.</remarks>
        public void HandleMouseDown(I2DCoordinate position, int clickCount, int controlWidth, int controlHeight)
        {
            if (position == null)
            {
                throw new ArgumentNullException(nameof(position));
            }

            if (clickCount == 2)
            {
                m_view.Model.SetViewCentreFrom2D(position);
            }
            else if (clickCount == 1)
            {
                m_DownZHat = m_view.Camera.WorldUp.Z;
                m_DownPosition = position;
            }
        }

        private I2DCoordinate m_DownPosition;

        /// <inheritdoc />
        public void HandleMouseDragged(I2DCoordinate position, int controlWidth, int controlHeight)
        {
            if (position == null)
            {
                throw new ArgumentNullException(nameof(position));
            }

            // A drag with no earlier press starts from the current position, so the first step
            // rotates by zero.
            m_DownPosition = m_DownPosition ?? position;
            var deltaX = position.X - m_DownPosition.X;
            var deltaY = position.Y - m_DownPosition.Y;

            // Moves of two pixels or less are ignored. A drag the full control height gives a
            // change of 2.
            double verticalChange = Math.Abs(deltaY) > s_MinMouseMoveRotation ? deltaY / controlHeight * 2 : 0;
            // The horizontal term is also divided by controlHeight, not width.
            double horizontalChange = Math.Abs(deltaX) > s_MinMouseMoveRotation ? deltaX / controlHeight * 2 * m_DownZHat : 0;
            m_view.Camera.Rotate((Angle)verticalChange, (Angle)horizontalChange);

            // Rotation is incremental: each drag step is measured from the previous event, not
            // from the press.
            m_DownPosition = position;
        }

        /// <inheritdoc />
        public void HandleMouseUp(I2DCoordinate position, int clickCount, int controlWidth, int controlHeight)
        {
            m_view.Paint(false);
        }

        /// <inheritdoc/>
        public void Interrupt()
        {
        }

        /// <inheritdoc />
        public void Paint2D(IGraphics context, int width, int height)
        {
        }

        /// <inheritdoc />
        public void Dispose()
        {
        }
    }
}
