using System;
using PointsLib;
using UserInterfaceLibrary.Graphics;

namespace UserInterfaceLibrary._3DViewer.UIBehaviours
{
    /// <summary>
    /// Deletes the extruded polygon vertex under the mouse
    /// </summary>
    class ExtrudedPolygonVertexDeletionMouseBehaviour : IMouseButtonBehaviour
    {
        /// <summary>
        /// Cleared on dispose, so handlers must not run after Dispose.
        /// </summary>
        private IViewable<IExtrudedPolygonViewModel> m_View;

        public ExtrudedPolygonVertexDeletionMouseBehaviour(IViewable<IExtrudedPolygonViewModel> view)
        {
            // A null view is rejected here so the handlers can use it unchecked.
            m_View = view ?? throw new ArgumentNullException(nameof(view));
        }

        /// <summary>
        /// Diposes of the behaviour
        /// </summary>
        public void Dispose()
        {
            m_View = null;
        }

        /// <summary>
        /// Handles down events
        /// </summary>
        /// <param name="position"></param>
        /// <param name="click_count"></param>
        /// <param name="control_width"></param>
        /// <param name="control_height"></param>
        public void HandleMouseDown(I2DCoordinate position, int click_count, int control_width, int control_height)
        {
        }

        /// <summary>
        /// Handle drags
        /// </summary>
        /// <param name="position"></param>
        /// <param name="control_width"></param>
        /// <param name="control_height"></param>
        public void HandleMouseDragged(I2DCoordinate position, int control_width, int control_height)
        {
        }

        /// <summary>
        /// Handle mouse moves
        /// </summary>
        /// <param name="position"></param>
        /// <param name="control_width"></param>
        /// <param name="control_height"></param>
        public void HandleMouseMoved(I2DCoordinate position, int control_width, int control_height)
        {
        }

        /// <summary>
        /// Handle mouse up events
        /// </summary>
        /// <param name="position"></param>
        /// <param name="click_count"></param>
        /// <param name="control_width"></param>
        /// <param name="control_height"></param>
        public void HandleMouseUp(I2DCoordinate position, int click_count, int control_width, int control_height)
        {
            // Deletion happens on release rather than press, so the vertex is picked and removed
            // at the final cursor position.
            m_View.Model.SelectAndDeleteVertexFromExtrudedPolygonLayers(position);
        }


        /// <summary>
        /// Interrupts
        /// </summary>
        public void Interrupt()
        {
            // An interrupted gesture leaves no vertex selected.
            m_View.Model.ClearVertexSelection();
        }

        /// <summary>
        /// Paints to the view
        /// </summary>
        /// <param name="context"></param>
        /// <param name="width"></param>
        /// <param name="height"></param>
        public void Paint2D(IGraphics context, int width, int height)
        {
        }
    }
}
