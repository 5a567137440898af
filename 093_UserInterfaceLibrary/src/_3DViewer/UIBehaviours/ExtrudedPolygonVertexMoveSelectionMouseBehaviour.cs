using System;
using PointsLib;
using UserInterfaceLibrary.Graphics;
using UserInterfaceLibrary._3DViewer.Layers;

namespace UserInterfaceLibrary._3DViewer.UIBehaviours
{
    /// <summary>
    /// Selects an extruded polygon vertex and moves it by dragging
    /// </summary>
    class ExtrudedPolygonVertexMoveSelectionMouseBehaviour : IMouseButtonBehaviour
    {

        /// <summary>
        /// Cleared on dispose, so handlers must not run after Dispose.
        /// </summary>
        private IViewable<IExtrudedPolygonViewModel> m_View;

        public ExtrudedPolygonVertexMoveSelectionMouseBehaviour(IViewable<IExtrudedPolygonViewModel> view)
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
            // The vertex is picked on press so that subsequent drags have a target.
            m_View.Model.SelectVertexFromExtrudedPolygonLayers(position);
        }

        /// <summary>
        /// Handle drags
        /// </summary>
        /// <param name="position"></param>
        /// <param name="control_width"></param>
        /// <param name="control_height"></param>
        public void HandleMouseDragged(I2DCoordinate position, int control_width, int control_height)
        {
            // Moves the vertex picked on press; the order press, drag, release matters.
            m_View.Model.MoveSelectedVertexTo(position);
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
            // Release drops the selection so later drags do not move the vertex.
            m_View.Model.ClearVertexSelection();
        }


        /// <summary>
        /// Interrupts
        /// </summary>
        public void Interrupt()
        {
            // An interrupt ends the drag the same way a release does.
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
