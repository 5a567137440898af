/*
 * Draws an axis-aligned selection rectangle in orthographic view. The press position is converted
 * to 3D and kept. Each drag rebuilds a four-corner box from that position and the current one. On
 * release, if the position has the same X and Y as the press, a single point is selected; with a
 * click count of one the box is also drawn. The model displays the rectangle as a polygonal
 * selection with Z fixed at 0.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PointsLib;
using UserInterfaceLibrary.Graphics;

namespace UserInterfaceLibrary._3DViewer.UIBehaviours
{
    /// <summary>
    /// Implements an orthograpic rectangular selection...
    /// </summary>
    class OrthographicRectangularSelectionMouseBehaviour : IMouseButtonBehaviour
    {
        private readonly IViewable<I3DSelectableViewModel> m_view;

        public bool IsOutlineVisible { get; set; }
        /// <summary>
        /// Press position in 3D; null only before the first press, because it is never cleared
        /// afterwards.
        /// </summary>
        I3DCoordinate m_DownPosition;
        List<I3DCoordinate> m_BoxPoints;

        public OrthographicRectangularSelectionMouseBehaviour(IViewable<I3DSelectableViewModel> view)
        {
            m_view = view ?? throw new ArgumentNullException("view");
            this.IsOutlineVisible = false;
        }

        /// <summary>
        /// Handles mouse down...
        /// </summary>
        /// <param name="position"></param>
        /// <param name="clickCount"></param>
        /// <param name="controlWidth"></param>
        /// <param name="controlHeight"></param>
        public void HandleMouseDown(I2DCoordinate position, int clickCount, int controlWidth, int controlHeight)
        {
            if (position == null) throw new ArgumentNullException("position");
            m_DownPosition = m_view.Model.Transformation2DTo3D(position);
        }

        /// <summary>
        /// Handles the mouse being dragged...
        /// </summary>
        /// <param name="position"></param>
        /// <param name="controlWidth"></param>
        /// <param name="controlHeight"></param>
        public void HandleMouseDragged(I2DCoordinate position, int controlWidth, int controlHeight)
        {
            if (position == null) throw new ArgumentNullException("position");
            // Drags that arrive before any press are ignored.
            if (m_DownPosition == null) return; // otherwise move the position...
            UpdateSelectionBox(m_DownPosition, m_view.Model.Transformation2DTo3D(position));
        }

        /// <summary>
        /// Handles mouse up...
        /// </summary>
        /// <param name="position"></param>
        /// <param name="clickCount"></param>
        /// <param name="controlWidth"></param>
        /// <param name="controlHeight"></param>
        public void HandleMouseUp(I2DCoordinate position, int clickCount, int controlWidth, int controlHeight)
        {
            var position_3d = m_view.Model.Transformation2DTo3D(position);
            if (position == null) throw new ArgumentNullException("position");
            if (m_DownPosition == null) return; // otherwise move the position...

            // Exact equality of the converted X and Y marks a stationary click. The model then
            // selects at that point without keeping earlier state, the box list is emptied, and
            // the view is repainted.
            if (m_DownPosition.X == position_3d.X && m_DownPosition.Y == position_3d.Y)
            {
                m_BoxPoints = new List<I3DCoordinate>();

                m_view.Model.SelectionPoint(position_3d, false);
                m_view.Paint(false);
            }

            // With a single click the box is also drawn from the press to the release; for a
            // stationary click this is a zero-size box.
            if (clickCount == 1)
            {
                UpdateSelectionBox(m_DownPosition, position_3d);
            }
        }

        /// <summary>
        /// Orders the corners as min/min, max/min, max/max, min/max so the list walks the
        /// rectangle's edges in order, whatever the drag direction. Example: press (5,2), release
        /// (1,8) gives (1,2), (5,2), (5,8), (1,8).
        /// </summary>
        private void UpdateSelectionBox(I3DCoordinate downPosition, I3DCoordinate position)
        {
            I3DCoordinate first = CoordinateFactory.Create3DCartesian(Math.Min(downPosition.X, position.X), Math.Min(downPosition.Y, position.Y), 0);
            I3DCoordinate second = CoordinateFactory.Create3DCartesian(Math.Max(downPosition.X, position.X), Math.Min(downPosition.Y, position.Y), 0);
            I3DCoordinate third = CoordinateFactory.Create3DCartesian(Math.Min(downPosition.X, position.X), Math.Max(downPosition.Y, position.Y), 0);
            I3DCoordinate forth = CoordinateFactory.Create3DCartesian(Math.Max(downPosition.X, position.X), Math.Max(downPosition.Y, position.Y), 0);

            m_BoxPoints = new List<I3DCoordinate>() { first, second, forth, third };

            // show box behind it.
            m_view.Model.DisplayOrthographicPolygonalSelection(m_BoxPoints);
        }

        public void HandleMouseMoved(I2DCoordinate position, int controlWidth, int controlHeight)
        {
            // nothing here...
        }

        /// <summary>
        /// Interrupts the current behaviour...
        /// </summary>
        public void Interrupt()
        {
        }

        public void Paint2D(IGraphics context, int width, int height)
        {
        }

        public void Dispose()
        {
        }
    }
}
