using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

using PointsLib;

using UserInterfaceLibrary.Graphics;

namespace UserInterfaceLibrary._3DViewer.UIBehaviours
{
    /// <summary>
    /// Defines a mouse behaviour for creating a polygonal selection.
    /// </summary>
    /// <remarks>
    /// This is a continuous behaviour, as the poinyts are added one by one.
    /// Visible boundaries can be turned off by <see cref="IsOutlineVisible"/>.
    /// </remarks>
    internal class PolygonalSelectionMouseBehaviour : IMouseButtonBehaviour
    {
        /// <summary>
        /// The <see cref="IViewable"/> in use.
        /// </summary>
        private readonly IViewable<I3DSelectableViewModel> m_view;

        /// <summary>
        /// Determines whether selection is active.
        /// </summary>
        private bool m_IsSelectingPolygon;

        /// <summary>
        /// The selector to pass on to the view model.
        /// </summary>
        private PolygonalSelector m_Selector;

        /// <summary>
        /// The line width for drawing the curve.
        /// </summary>
        private const float s_LineWidth = 7.5f;

        /// <summary>
        /// The green default is overwritten in the constructor, so all three channels always come
        /// from the style's boundary colour.
        /// </summary>
        private readonly byte s_LineRed;
        private readonly byte s_LineGreen = 255;
        private readonly byte s_LineBlue;

        /// <summary>
        /// The stored state of <see cref="Camera.LockHorizontalRotation"/> before activation when no <see cref="CameraLocks.Rotation"/> was in place.
        /// </summary>
        private bool? OriginalHorizontalRotationLock;

        /// <summary>
        /// The stored state of <see cref="Camera.LockVerticalRotation"/> before activation when no <see cref="CameraLocks.Rotation"/> was in place.
        /// </summary>
        private bool? OriginalVerticalRotationLock;

        /// <summary>
        /// When true, the finished polygon outline keeps being drawn after selection ends; while a
        /// polygon is being built it is drawn regardless.
        /// </summary>
        public bool IsOutlineVisible { get; set; }

        /// <summary>
        /// Setting true locks camera rotation so the view cannot move under the clicked vertices;
        /// setting false restores the locks that were in place beforehand.
        /// </summary>
        private bool IsSelectingPolygon
        {
            get => m_IsSelectingPolygon;
            set
            {
                m_IsSelectingPolygon = value;
                if (value)
                {
                    // Only the first activation records the prior locks, so a repeated set to true
                    // does not capture the rotation lock this setter itself applied.
                    if (OriginalHorizontalRotationLock == null)
                    {
                        OriginalHorizontalRotationLock = m_view.Camera.LockHorizontalRotation;
                        OriginalVerticalRotationLock = m_view.Camera.LockVerticalRotation;
                    }
                    m_view.Camera.Lock(CameraLocks.Rotation);
                }
                else
                {
                    if (OriginalHorizontalRotationLock != null)
                    {
                        // A lock that was already on before selection is left on; only locks this
                        // behaviour added are released.
                        if (!OriginalHorizontalRotationLock.Value)
                        {
                            m_view.Camera.Unlock(CameraLocks.HorizontalRotation);
                        }
                        if (!OriginalVerticalRotationLock.Value)
                        {
                            m_view.Camera.Unlock(CameraLocks.VerticalRotation);
                        }
                    }
                    else
                    {
                        // With no recorded state, rotation is unlocked outright, so any earlier
                        // rotation lock is also cleared.
                        m_view.Camera.Unlock(CameraLocks.Rotation);
                    }
                    OriginalHorizontalRotationLock = null;
                    OriginalVerticalRotationLock = null;
                }
            }
        }

        /// <summary>
        /// The VAO for the lines.
        /// </summary>
        private ILinesVAO m_LineStripVAO;

        /// <summary>
        /// Initialises a new instance of the <see cref="PolygonalSelectionMouseBehaviour"/> class.
        /// </summary>
        /// <param name="view">The <see cref="IViewable"/>.</param>
        public PolygonalSelectionMouseBehaviour(IViewable<I3DSelectableViewModel> view)
        {
            var color = Styles.StyleComponent.DefaultViewerBoundaryColor;
            s_LineRed = color.R;
            s_LineGreen = color.G;
            s_LineBlue = color.B;
            m_view = view ?? throw new ArgumentNullException(nameof(view));
            m_IsSelectingPolygon = false;
            m_view.ViewUpdated += ViewerChanged;
        }

        /// <inheritdoc />
        public void HandleMouseDown(I2DCoordinate position, int click_count, int control_width, int control_height)
        {
            // A double click also fires as a first single click, which has already added its
            // vertex; when more than three points exist that extra vertex is dropped before
            // closing.
            if (click_count >= 2)
            {
                if (m_Selector != null && m_Selector.Points.Count() > 3)
                {
                    m_Selector.RemoveLastPoint();
                }
                FinaliseSelection();
            }
            else if (click_count == 1)
            {
                if (!IsSelectingPolygon)
                {
                    m_Selector = m_view.Model.CreatePolygonalSelector();
                    IsSelectingPolygon = true;
                }
                if (m_Selector != null)
                {
                    // Mouse pixels are mapped to the range -1 to 1 on each axis. With a control
                    // width of 800, x = 600 gives 2*600/800 - 1 = 0.5.
                    m_Selector.AddPoint(CoordinateFactory.Create2DCartesian((2.0 * position.X / control_width) - 1, (2.0 * position.Y / control_height) - 1));
                    m_view.Paint(false);
                }
            }
        }

        /// <inheritdoc />
        public void HandleMouseDragged(I2DCoordinate position, int control_width, int control_height)
        {
        }

        /// <inheritdoc />
        public void HandleMouseMoved(I2DCoordinate position, int control_width, int control_height)
        {
        }

        /// <inheritdoc />
        public void HandleMouseUp(I2DCoordinate position, int click_count, int control_width, int control_height)
        {
            // A lone vertex after release means a plain click, so the point under the cursor is
            // selected as well and polygon mode is kept active.
            if (m_Selector != null && m_Selector.CountPoints == 1)
            {
                m_view.Model.SelectionPoint(position, false);
                IsSelectingPolygon = true;
            }
        }

        /// <inheritdoc/>
        public void Interrupt()
        {
            FinaliseSelection();
        }

        /// <inheritdoc />
        public void Paint2D(IGraphics context, int width, int height)
        {
            // The previous frame's strip is released first, so each paint pushes at most one
            // strip.
            DisposeBuffers();
            if (m_Selector != null)
            {
                if (!m_Selector.IsEmpty())
                {
                    if (IsSelectingPolygon || IsOutlineVisible)
                    {
                        List<I2DCoordinate> vertices = new();
                        // Normalised points are mapped back to pixels with y flipped for drawing.
                        // For height 600, y = 0.5 gives 600 - 1.5*300 = 150.
                        m_Selector.Points.Iterate(pt => vertices.Add(CoordinateFactory.Create2DCartesian((pt.X + 1) * width / 2.0, height - 1.0 * (pt.Y + 1) * height / 2.0)));
                        m_LineStripVAO = context.PushLineStrips(vertices, Color.FromArgb(s_LineRed, s_LineGreen, s_LineBlue));
                        m_LineStripVAO.LineWidth = s_LineWidth;
                    }
                }
            }
        }

        /// <summary>
        /// Action procedure for changes to the view.
        /// </summary>
        /// <param name="sender">The originator of the event.</param>
        /// <param name="e">A <see cref="EventArgs"/> that contains the event data.</param>
        private void ViewerChanged(object sender, EventArgs e)
        {
            // A view update cancels an unfinished polygon and restores the camera locks, without
            // finalising the selection.
            if (IsSelectingPolygon)
            {
                IsSelectingPolygon = false;
            }
        }

        /// <summary>
        /// Close up the selectiuon.
        /// </summary>
        private void FinaliseSelection()
        {
            if (IsSelectingPolygon)
            {
                if (m_Selector != null)
                {
                    // Leaving polygon mode first restores the camera locks even when too few
                    // points exist to form a polygon.
                    IsSelectingPolygon = false;
                    if (m_Selector.CountPoints >= 3)
                    {
                        // The first point is appended again so the polygon is closed before it is
                        // handed to the view model.
                        m_Selector.AddPoint(m_Selector.Points.First());
                        m_view.Model.FinalisePolygonalSelection(m_Selector, false);
                    }
                    else
                    {
                        // With fewer than three points nothing is selected; the repaint only
                        // refreshes the overlay.
                        m_view.Paint(false);
                    }
                }
            }
        }

        /// <summary>
        /// Disposes of buffers.
        /// </summary>
        private void DisposeBuffers()
        {
            if (m_LineStripVAO != null)
            {
                // The buffer is only flagged here; the graphics side is left to release it.
                m_LineStripVAO.MarkForDisposal = true;
            }
            m_LineStripVAO = null;
        }

        #region IDisposable Support
        /// <summary>
        /// The dispose flag to determine redundant calls.
        /// </summary>
        private bool disposedValue = false;

        /// <summary>
        /// Clears up the unmanaged resources, and optionally the managed resources.
        /// </summary>
        /// <param name="disposing">
        /// <see langword="true"/> to release both managed and unmanaged resources; <see langword="false"/> to release only unmanaged resources.
        /// </param>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                if (disposing)
                {
                    m_view.ViewUpdated -= ViewerChanged;
                }
                DisposeBuffers();
                disposedValue = true;
            }
        }

        /// <summary>
        /// Finalizes an instance of the <see cref="PolygonalSelectionMouseBehaviour"/> class.
        /// </summary>
        ~PolygonalSelectionMouseBehaviour()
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
