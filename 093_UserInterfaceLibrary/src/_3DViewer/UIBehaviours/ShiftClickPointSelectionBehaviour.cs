using System;

using MathsLib;

using PointsLib;

using UserInterfaceLibrary.Graphics;

namespace UserInterfaceLibrary._3DViewer.UIBehaviours
{
    /// <summary>
    /// Defines a mouse behaviour for creating for taking a point selection.
    /// </summary>
    /// <remarks>
    /// This is a discrete behaviour, as a point selection is only made once.
    /// </remarks>
    internal class ShiftClickPointSelectionBehaviour : IMouseButtonBehaviour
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
        /// Determines whether the mouse has moved since the button was pressed.
        /// </summary>
        private bool m_MouseMoved;

        /// <summary>
        /// Gets or sets a value indicating whether to report the clicked position rather than select a point.
        /// </summary>
        public bool ReportDontSelect { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether toholds the shift key to maintain the existing selection or release it.
        /// </summary>
        /// <remarks>
        /// This is true by default, but will not need to be set ia teh SHIFT key is not needed to maintan the slection.
        /// </remarks>
        public bool UseShiftClick { get; set; } = true;

        /// <summary>
        /// Gets or sets a value indicating whether to maintain the selection when making an extra selection.
        /// </summary>
        /// <remarks>
        /// This works in conjuntion with <see cref="UseShiftClick"/>.
        /// </remarks>
        public bool MaintainSelection { get; set; } = true;

        /// <summary>
        /// Gets or sets a value indicating whether to make the point selection on a stationary click only.
        /// </summary>
        /// <remarks>
        /// Use this setting if the mouse behaviour is used for dragging as the mouse up will not mark a directly selected point.
        /// </remarks>
        public bool MakePointSelectionOnStationaryClickOnly { get; set; }

        /// <summary>
        /// Initialises a new instance of the <see cref="ShiftClickPointSelectionBehaviour"/> class.
        /// </summary>
        /// <param name="view">The <see cref="IViewable"/>.</param>
        internal ShiftClickPointSelectionBehaviour(IViewable<ITranslatableViewModel> view)
        {
            m_view = view ?? throw new ArgumentNullException(nameof(view));
        }

        /// <inheritdoc />
        public void HandleMouseMoved(I2DCoordinate position, int controlWidth, int controlHeight)
        {
        }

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
                // A double click counts as movement, so the release that follows makes no point
                // selection when stationary-only mode is set.
                m_MouseMoved = true;
                m_view.Model.SetViewCentreFrom2D(position);
            }
            else if (clickCount == 1)
            {
                m_MouseMoved = false;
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
            m_MouseMoved = true;
            m_DownPosition = m_DownPosition ?? position;
            double deltaX = position.X - m_DownPosition.X;
            double deltaY = position.Y - m_DownPosition.Y;

            double verticalChange = Math.Abs(deltaY) > s_MinMouseMoveRotation ? deltaY / controlHeight * 2 : 0;
            // Unlike RotateAndWarpMouseBehaviour, the horizontal term is scaled by width and not
            // by world up.
            double horizontalChange = Math.Abs(deltaX) > s_MinMouseMoveRotation ? deltaX / controlWidth * 2 : 0;
            m_view.Camera.Rotate((Angle)verticalChange, (Angle)horizontalChange);

            m_DownPosition = position;
        }

        /// <inheritdoc />
        public void HandleMouseUp(I2DCoordinate position, int clickCount, int controlWidth, int controlHeight)
        {
            // A selection needs the release to land exactly on the last recorded position; any
            // drag moves that position.
            if (m_DownPosition.X == position.X && m_DownPosition.Y == position.Y)
            {
                if (!MakePointSelectionOnStationaryClickOnly || !m_MouseMoved)
                {
                    // With shift-click on, only Shift by itself qualifies; Shift together with
                    // another modifier does not.
                    if (!UseShiftClick || System.Windows.Input.Keyboard.Modifiers == System.Windows.Input.ModifierKeys.Shift)
                    {
                        if (ReportDontSelect)
                        {
                            m_view.Model.ReportPosition(position);
                            // Reporting a position returns early and skips the repaint.
                            return;
                        }
                        else
                        {
                            m_view.Model.SelectionPoint(position, MaintainSelection);
                        }
                    }
                }
            }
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
