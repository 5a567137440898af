/*
 * Turns a press-drag-release of the mouse into an axis-aligned rectangle: it draws the rectangle
 * in the 2D overlay and, on a single-click release, passes its four corners to the view model to
 * select points. The press stores the anchor in m_DownPosition, and the drag and release handlers
 * return early until a press has set it. While dragging, the box is set, a paint is requested, and
 * the box is cleared again, so Paint2D only sees it if it runs within that paint request.
 * IsOutlineVisible decides whether Paint2D keeps the box after drawing it, and each paint swaps
 * the previous line-strip buffer for a new one.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using PointsLib;
using UserInterfaceLibrary.Graphics;

namespace UserInterfaceLibrary._3DViewer.UIBehaviours
{
    /// <summary>
    /// Defines a mouse behaviour for creating a rectangular selection.
    /// </summary>
    /// <remarks>
    /// This is a discrete behaviour, as a rectangular selection is only made once.
    /// </remarks>
    internal class RectangularSelectionMouseBehaviour : IMouseButtonBehaviour
    {
        /// <summary>
        /// The <see cref="IViewable"/> in use.
        /// </summary>
        private readonly IViewable<I3DSelectableViewModel> m_view;

        /// <summary>
        /// The line width for drawing the curve.
        /// </summary>
        private const float s_LineWidth = 7.5f;

        /// <summary>
        /// The line colour in <see cref="byte"/> form.
        /// </summary>
        private readonly byte s_LineRed; 
        private readonly byte s_LineGreen = 255;
        private readonly byte s_LineBlue;

        /// <summary>
        /// Determines whether to show the outline.
        /// </summary>
        public bool IsOutlineVisible { get; set; }

        /// <summary>
        /// Initialises a new instance of the <see cref="RectangularSelectionMouseBehaviour"/> class.
        /// </summary>
        /// <param name="view">The <see cref="IViewable"/>.</param>
        public RectangularSelectionMouseBehaviour(IViewable<I3DSelectableViewModel> view)
        {
            // Readonly colour fields can only be set here, so the default boundary colour is
            // copied into them once, and the constructor value replaces the green initialiser of
            // 255.
            var color = Styles.StyleComponent.DefaultViewerBoundaryColor;
            s_LineRed = color.R;
            s_LineGreen = color.G;
            s_LineBlue = color.B;
            m_view = view ?? throw new ArgumentNullException(nameof(view));
            IsOutlineVisible = true;
        }

        /// <inheritdoc />
        public void HandleMouseDown(I2DCoordinate position, int click_count, int control_width, int control_height)
        {
            // Each press turns the outline back on, because a release turns it off. This is set
            // before the null check, so it changes even if the press then throws.
            IsOutlineVisible = true;
            if (position == null)
            {
                throw new ArgumentNullException(nameof(position));
            }
            // Drag and release compare against this anchor; it stays set after release, so a later
            // drag without a new press reuses the old anchor.
            m_DownPosition = position;
        }

        /// <inheritdoc />
        public void HandleMouseMoved(I2DCoordinate position, int control_width, int control_height)
        {
        }

        /// <inheritdoc />
        public void HandleMouseDragged(I2DCoordinate position, int control_width, int control_height)
        {
            if (position == null)
            {
                throw new ArgumentNullException(nameof(position));
            }
            if (m_DownPosition == null)
            {
                return;
            }

            // The corners are ordered min/min, max/min, min/max and max/max, whatever the drag
            // direction. For example, a press at (50,20) dragged to (10,80) gives (10,20),
            // (50,20), (10,80) and (50,80).
            I2DCoordinate position1 = CoordinateFactory.Create2DCartesian(Math.Min(m_DownPosition.X, position.X), Math.Min(m_DownPosition.Y, position.Y));
            I2DCoordinate position2 = CoordinateFactory.Create2DCartesian(Math.Max(m_DownPosition.X, position.X), Math.Min(m_DownPosition.Y, position.Y));
            I2DCoordinate position3 = CoordinateFactory.Create2DCartesian(Math.Min(m_DownPosition.X, position.X), Math.Max(m_DownPosition.Y, position.Y));
            I2DCoordinate position4 = CoordinateFactory.Create2DCartesian(Math.Max(m_DownPosition.X, position.X), Math.Max(m_DownPosition.Y, position.Y));

            // The box lives only across this paint request, so after the drag handler returns
            // nothing remains to draw unless a paint reads it in the meantime.
            m_SelectionBox = new Tuple<I2DCoordinate, I2DCoordinate, I2DCoordinate, I2DCoordinate>(position1, position2, position3, position4);
            m_view.Paint(false);
            m_SelectionBox = null;
        }

        /// <inheritdoc />
        public void HandleMouseUp(I2DCoordinate position, int click_count, int control_width, int control_height)
        {
            if (position == null)
            {
                throw new ArgumentNullException(nameof(position));
            }

            if (m_DownPosition == null)
            {
                return;
            }

            // A release at the exact press point clears any box. Selection below still runs for a
            // single click, with all four corners equal.
            if (m_DownPosition.X == position.X &&
                m_DownPosition.Y == position.Y)
            {
                m_SelectionBox = null;
            }

            // Only a single-click release makes a selection; a release with any other click count
            // does nothing further.
            if (click_count == 1)
            {
                // Turning the outline off means Paint2D draws the box once more at most and then
                // drops it.
                IsOutlineVisible = false;

                I2DCoordinate position1 = CoordinateFactory.Create2DCartesian(Math.Min(m_DownPosition.X, position.X), Math.Min(m_DownPosition.Y, position.Y));
                I2DCoordinate position2 = CoordinateFactory.Create2DCartesian(Math.Max(m_DownPosition.X, position.X), Math.Min(m_DownPosition.Y, position.Y));
                I2DCoordinate position3 = CoordinateFactory.Create2DCartesian(Math.Min(m_DownPosition.X, position.X), Math.Max(m_DownPosition.Y, position.Y));
                I2DCoordinate position4 = CoordinateFactory.Create2DCartesian(Math.Max(m_DownPosition.X, position.X), Math.Max(m_DownPosition.Y, position.Y));
                // The corners are rebuilt from the anchor and the release point in the same order
                // as while dragging, so the model gets min/min, max/min, min/max, max/max.
                m_view.Model.SelectPointsFrom2D(position1, position2, position3, position4);
            }
        }

        /// <inheritdoc/>
        public void Interrupt()
        {
        }

        /// <inheritdoc />
        public void Paint2D(IGraphics context, int width, int height)
        {
            if (context == null)
            {
                throw new ArgumentNullException(nameof(context));
            }
            // Each paint marks the previous line strip for disposal before pushing a new one, so
            // no more than one strip is held at a time.
            DisposeBuffers();
            if (m_SelectionBox != null)
            {
                // Y is flipped as height minus y to turn mouse coordinates into drawing
                // coordinates. The vertex order 1, 2, 4, 3, 1 walks the perimeter and closes it;
                // taking 3 before 4 would draw a diagonal instead.
                var vertices = new List<I2DCoordinate>
                {
                    CoordinateFactory.Create2DCartesian((float)m_SelectionBox.Item1.X, height - (float)m_SelectionBox.Item1.Y),
                    CoordinateFactory.Create2DCartesian((float)m_SelectionBox.Item2.X, height - (float)m_SelectionBox.Item2.Y),
                    CoordinateFactory.Create2DCartesian((float)m_SelectionBox.Item4.X, height - (float)m_SelectionBox.Item4.Y),
                    CoordinateFactory.Create2DCartesian((float)m_SelectionBox.Item3.X, height - (float)m_SelectionBox.Item3.Y),
                    CoordinateFactory.Create2DCartesian((float)m_SelectionBox.Item1.X, height - (float)m_SelectionBox.Item1.Y)
                };
                m_LineStripVAO = context.PushLineStrips(vertices, Color.FromArgb(s_LineRed, s_LineGreen, s_LineBlue));
                m_LineStripVAO.LineWidth = s_LineWidth;
                // With the outline hidden, this paint is the last one to draw the box.
                if (!IsOutlineVisible)
                {
                    m_SelectionBox = null;
                }
            }
        }

        #region Selection Box
        /// <summary>
        /// The selection box to pass in to the view model.
        /// </summary>
        private Tuple<I2DCoordinate, I2DCoordinate, I2DCoordinate, I2DCoordinate> m_SelectionBox;

        /// <summary>
        /// The VAO for the lines.
        /// </summary>
        private ILinesVAO m_LineStripVAO;
        #endregion

        /// <summary>
        /// The down position of the mouse.
        /// </summary>
        private I2DCoordinate m_DownPosition;

        /// <summary>
        /// Disposes of buffers.
        /// </summary>
        private void DisposeBuffers()
        {
            // The buffer is only flagged here and released elsewhere; nulling the reference stops
            // the same buffer from being flagged again on the next call.
            if (m_LineStripVAO != null)
            {
                m_LineStripVAO.MarkForDisposal = true;
            }
            m_LineStripVAO = null;
        }

        #region IDisposable Support
        /// <summary>
        /// Track whether Dispose has been called.
        /// </summary>
        private bool m_DisposedValue = false;

        /// <summary>
        /// Implements dispose behaviour.
        /// </summary>
        /// <param name="disposing">Whether managed resources should be disposed as well as unmanaged resources.</param>
        protected virtual void Dispose(bool disposing)
        {
            // The flag turns repeat calls, from Dispose or the finaliser, into no-ops once the
            // buffers have been flagged.
            if (!m_DisposedValue)
            {
                DisposeBuffers();
                m_DisposedValue = true;
            }
        }

        /// <inheritdoc />
        ~RectangularSelectionMouseBehaviour()
        {
            Dispose(false);
        }

        /// <inheritdoc />
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        #endregion
    }
}
