using PointsLib;
using System;
using UserInterfaceLibrary.Graphics;

namespace UserInterfaceLibrary._3DViewer.UIBehaviours
{
    /// <summary>
    /// Opens or closes a ContextMenu with a click...
    /// </summary>
    class OpenCloseContextMenuMouseBehaviour : IMouseButtonBehaviour
    {
        /// <summary>
        /// The menu state lives on the model; this class only toggles it.
        /// </summary>
        private readonly IViewable<IContextMenuViewModel> m_view;

        public OpenCloseContextMenuMouseBehaviour(IViewable<IContextMenuViewModel> view)
        {
            // A null view is rejected here so the handlers can use it unchecked.
            m_view = view ?? throw new ArgumentNullException("view");
        }

        /// <summary>
        /// Handles the behaviour when the mouse button is down.
        /// </summary>
        /// <param name="position"></param>
        public void HandleMouseDown(I2DCoordinate position, int click_count, int control_width, int control_height)
        {
            //nothing here
        }

        public void HandleMouseDragged(I2DCoordinate position, int control_width, int control_height)
        {
            // nothing here...
        }

        public void HandleMouseMoved(I2DCoordinate position, int control_width, int control_height)
        {
            // nothing here...
        }

        public void HandleMouseUp(I2DCoordinate position, int click_count, int control_width, int control_height)
        {
            // Any release, single or double click, opens the menu at whatever position the model
            // uses.
            m_view.Model.IsContextMenuVisible = true;
        }

        public void Interrupt()
        {
            // An interrupt is the only path here that hides the menu.
            m_view.Model.IsContextMenuVisible = false;
        }

        public void Paint2D(IGraphics context, int width, int height)
        {
            // nothing here
        }

        public void Dispose()
        {
            // nothing here
        }
    }
}
