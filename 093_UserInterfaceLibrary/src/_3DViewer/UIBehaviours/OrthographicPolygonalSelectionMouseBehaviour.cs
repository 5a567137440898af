/*
 * Builds an orthographic polygon selection from successive single clicks. Each press converts the
 * 2D cursor position to a 3D point through the model and appends it. Mouse moves show an edge
 * running from the last vertex to the cursor, and a double click closes the polygon. While a
 * polygon is being built, camera rotation is locked through the IsSelectingPolygon setter, which
 * saves the camera's own lock state and restores it afterwards. A ViewUpdated event from the view
 * during a selection leaves selection mode, and Dispose detaches that handler.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PointsLib;
using UserInterfaceLibrary.Graphics;

namespace UserInterfaceLibrary._3DViewer.UIBehaviours
{
    /// <summary>
    /// A Behavioural Class that manages orthographic polygon selections
    /// </summary>
    class OrthographicPolygonalSelectionMouseBehaviour : IMouseButtonBehaviour
    {
        private readonly IViewable<I3DSelectableViewModel> m_view;

        public bool IsOutlineVisible { get; set; }


        bool m_IsSelectingPolygon;
        /// <summary>
        /// Setting true saves the camera's horizontal and vertical rotation locks only if none are
        /// saved yet, so repeated true assignments (as in HandleMouseUp) keep the first saved
        /// state; it then locks all rotation. Setting false unlocks only the axes that were
        /// unlocked before, or all rotation if nothing was saved, and then clears the saved state.
        /// Example: horizontal originally locked, vertical free; after true then false, only
        /// vertical rotation is unlocked.
        /// </summary>
        private bool IsSelectingPolygon
        {
            get => m_IsSelectingPolygon;
            set
            {
                m_IsSelectingPolygon = value;
                if (value)
                {
                    if (!OriginalHorizontalRotationLock.HasValue)
                    {
                        OriginalHorizontalRotationLock = m_view.Camera.LockHorizontalRotation;
                        OriginalVerticalRotationLock = m_view.Camera.LockVerticalRotation;
                    }

                    m_view.Camera.Lock(CameraLocks.Rotation);
                }
                else
                {
                    if(OriginalHorizontalRotationLock.HasValue)
                    {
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
                        m_view.Camera.Unlock(CameraLocks.Rotation);
                    }

                    OriginalHorizontalRotationLock = null;
                    OriginalVerticalRotationLock = null;
                }
            }
        }
        /// <summary>
        /// Clicked vertices in 3D model coordinates; a new list is created on the first click of
        /// each selection, and the field is null until then.
        /// </summary>
        List<I3DCoordinate> m_PolygonPoints;

        /// <summary>
        /// Camera rotation lock flags as they were before the selection began; null whenever no
        /// selection is active.
        /// </summary>
        private bool? OriginalHorizontalRotationLock;
        private bool? OriginalVerticalRotationLock;

        public OrthographicPolygonalSelectionMouseBehaviour(IViewable<I3DSelectableViewModel> view)
        {
            m_view = view ?? throw new ArgumentNullException("view");
            this.m_IsSelectingPolygon = false;
            // Subscribed here and removed in Dispose(bool); a view update while selecting leaves
            // selection mode and restores the camera locks.
            m_view.ViewUpdated += ViewerChanged;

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
            // The first press of a double click arrives as a single click and adds a vertex; the
            // second press removes that vertex again. More than three points are required so that
            // at least three remain. Example: clicks at A, B, C, then a double click at D: the
            // first press gives A, B, C, D, and the second leaves A, B, C and finalises.
            if (click_count >= 2) // a double click...
            {
                // if we can have a valid polygon...
                if (m_PolygonPoints.Count() > 3)
                {
                    m_PolygonPoints.Remove(m_PolygonPoints.Last());
                    FinaliseSelection();
                }
            }
            else
            {
                // SingleClick
                if (click_count == 1)
                {
                    // The first single click starts a new vertex list and enters selection mode,
                    // which locks camera rotation.
                    if (!IsSelectingPolygon)
                    {
                        m_PolygonPoints = new List<I3DCoordinate>();
                        IsSelectingPolygon = true;
                    }

                    // Begin polygon selection...

                    if (m_PolygonPoints != null)
                    {
                        // The 2D click position is converted to 3D by the model before it is
                        // stored, and the outline is redrawn with the new vertex.
                        m_PolygonPoints.Add(m_view.Model.Transformation2DTo3D(CoordinateFactory.Create2DCartesian(position.X, position.Y)));
                        m_view.Model.DisplayOrthographicPolygonalSelection(m_PolygonPoints);
                    }
                }
            }

        }

        /// <summary>
        /// Handles drag events through the rendered window frame...
        /// </summary>
        /// <param name="position"></param>
        /// <param name="control_width"></param>
        /// <param name="control_height"></param>
        public void HandleMouseDragged(I2DCoordinate position, int control_width, int control_height)
        {
        }

        /// <summary>
        /// Handles mouse up events...
        /// </summary>
        /// <param name="position"></param>
        /// <param name="click_count"></param>
        /// <param name="control_width"></param>
        /// <param name="control_height"></param>
        public void HandleMouseUp(I2DCoordinate position, int click_count, int control_width, int control_height)
        {
            // Once the first vertex is placed, the release also selects points at that position.
            // Reassigning IsSelectingPolygon re-applies the rotation lock without overwriting the
            // saved lock state.
            if(m_PolygonPoints.Count == 1)
            {
                // select points
                m_view.Model.SelectOrthographicPointsFrom2DPoint(position);
                this.IsSelectingPolygon = true;
            }
        }

        /// <summary>
        /// Handles the mouse being moved while button is down...
        /// </summary>
        /// <param name="position"></param>
        /// <param name="control_width"></param>
        /// <param name="control_height"></param>
        public void HandleMouseMoved(I2DCoordinate position, int control_width, int control_height)
        {
            if(IsSelectingPolygon)
            {
                // The cursor point is appended only for display, giving an edge from the last
                // vertex to the cursor. It is then removed, so the list keeps only clicked
                // vertices.
                var m_AdditionalPointPosition = m_view.Model.Transformation2DTo3D(CoordinateFactory.Create2DCartesian(position.X, position.Y));

                m_PolygonPoints.Add(m_AdditionalPointPosition);

                m_view.Model.DisplayOrthographicPolygonalSelection(m_PolygonPoints);

                m_PolygonPoints.Remove(m_PolygonPoints.Last());
            }
        }


        /// <summary>
        /// Interrupts the user interaction...
        /// </summary>
        public void Interrupt()
        {
        }

        public void Paint2D(IGraphics context, int width, int height)
        {
            // nothing here.
        }

        private void ViewerChanged(object sender, EventArgs e)
        {
            if (IsSelectingPolygon)
            {
                IsSelectingPolygon = false;
            }
        }

        /// <summary>
        /// Does nothing unless a selection is active. Otherwise it leaves selection mode, which
        /// restores the camera locks, and shows the final outline if there are at least three
        /// vertices; with fewer it only repaints the view.
        /// </summary>
        private void FinaliseSelection()
        {
            if (IsSelectingPolygon && m_PolygonPoints != null)
            {
                this.IsSelectingPolygon = false;


                // if we have a valid selection...
                if (m_PolygonPoints.Count >= 3)
                {
                    m_view.Model.DisplayOrthographicPolygonalSelection(m_PolygonPoints);
                }
                else
                {
                    m_view.Paint(false);
                }
            }
        }

        /// <summary>
        /// Ends selection mode and restores the camera locks; the collected points are left as they
        /// are.
        /// </summary>
        public void CancelSelection()
        {
            IsSelectingPolygon = false;
        }

        #region IDisposable Support
        /// <summary>
        /// Ensures repeated Dispose calls unsubscribe from ViewUpdated only once.
        /// </summary>
        private bool disposedValue = false; // To detect redundant calls

        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                if (disposing)
                {
                    m_view.ViewUpdated -= ViewerChanged;
                }

                disposedValue = true;
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        #endregion
    }
}
