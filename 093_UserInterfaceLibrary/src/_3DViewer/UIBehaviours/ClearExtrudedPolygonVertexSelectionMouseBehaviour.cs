using System;
using PointsLib;
using UserInterfaceLibrary.Graphics;

namespace UserInterfaceLibrary._3DViewer.UIBehaviours
{
    /// <summary>
    /// Clears the extruded polygon vertex selection on mouse up
    /// </summary>
    class ClearExtrudedPolygonVertexSelectionMouseBehaviour : IMouseButtonBehaviour
    {
        /// <summary>
        /// Cleared on dispose, so any handler call after Dispose will fail on the null view.
        /// </summary>
        private IViewable<IExtrudedPolygonViewModel> m_View;

        /// <summary>
        /// A null view is rejected at construction so the handlers need no null checks of their
        /// own.
        /// </summary>
        public ClearExtrudedPolygonVertexSelectionMouseBehaviour(IViewable<IExtrudedPolygonViewModel> view)
        {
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
            // Only the release clears the selection; press, drag and move are deliberately ignored
            // by this behaviour.
            m_View.Model.ClearVertexSelection();
        }


        /// <summary>
        /// Interrupts
        /// </summary>
        public void Interrupt()
        {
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
