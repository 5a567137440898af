using System;
using PointsLib;
using UserInterfaceLibrary.Graphics;

namespace UserInterfaceLibrary._3DViewer.UIBehaviours
{
    /// <summary>
    /// Static class to simplify the creation of mouse button behaviours...
    /// </summary>
    public static class MouseButtonBehaviourFactory
    {
        /// <summary>
        /// Create a behaviour that does nothing...
        /// </summary>
        /// <returns></returns>
        public static IMouseButtonBehaviour CreateNoBehaviour()
        {
            // A null-object behaviour, for slots where a mouse button should do nothing.
            return new NoBehaviourMouseBehaviour();
        }

        /// <summary>
        /// Create a behaviour that open and close a context menu...
        /// </summary>
        /// <param name="view"></param>
        /// <returns></returns>
        public static IMouseButtonBehaviour CreateOpenCloseContextMenuBehaviour(IViewable<IContextMenuViewModel> view)
        {
            // The menu opens on release and closes when the behaviour is interrupted.
            return new OpenCloseContextMenuMouseBehaviour(view);
        }

        /// <summary>
        /// Creates a handler that exhibits polygon selection behaviour for a 3D viewer...
        /// </summary>
        /// <param name="view"></param>
        /// <returns></returns>
        public static IMouseButtonBehaviour CreatePolygonalSelectionBehaviour(IViewable<I3DSelectableViewModel> view)
        {
            // Perspective polygon selection; the orthographic variant is created separately.
            return new PolygonalSelectionMouseBehaviour(view);
        }

        /// <summary>
        /// Creates a handler that exhibits selection behaviour for a 3D viewer...
        /// </summary>
        /// <param name="view"></param>
        /// <returns></returns>
        public static IMouseButtonBehaviour CreateRectangularSelectionBehaviour(IViewable<I3DSelectableViewModel> view)
        {
            // Perspective rectangle selection; the orthographic variant is created separately.
            return new RectangularSelectionMouseBehaviour(view);
        }

        /// <summary>
        /// Creates a handler that exhibits orthographic selection behaviour for a 3D viewer...
        /// </summary>
        /// <param name="view"></param>
        /// <returns></returns>
        public static IMouseButtonBehaviour CreateOrthographicRectangularSelectionBehaviour(IViewable<I3DSelectableViewModel> view)
        {
            // Works in model coordinates from the 2D to 3D transform rather than screen space.
            return new OrthographicRectangularSelectionMouseBehaviour(view);
        }

        /// <summary>
        /// Creates a handler that exhibits orthographic selection behaviour for a 3D viewer...
        /// </summary>
        /// <param name="view"></param>
        /// <returns></returns>
        public static IMouseButtonBehaviour CreateOrthographicPolygonalSelectionBehaviour(IViewable<I3DSelectableViewModel> view)
        {
            // Builds a polygon click by click and finishes on double click; rotation is locked
            // while it is being drawn.
            return new OrthographicPolygonalSelectionMouseBehaviour(view);
        }

        /// <summary>
        /// Creates a profile selection behaviour...
        /// </summary>
        /// <param name="view"></param>
        /// <returns></returns>
        public static IMouseButtonBehaviour CreateProfileSelection2DBehaviour(IViewable<I3DSelectableViewModel> view)
        {
            // Uses the behaviour's default selection width.
            return new ProfileSelection2DMouseBehaviour(view);
        }

        /// <summary>
        /// Creates a profile selection behaviour...
        /// </summary>
        /// <param name="view"></param>
        /// <returns></returns>
        public static IMouseButtonBehaviour CreateProfileSelection2DBehaviour(IViewable<I3DSelectableViewModel> view, float selectionWidth)
        {
            // The width sets how wide the profile selection band is.
            return new ProfileSelection2DMouseBehaviour(view, selectionWidth);
        }

        /// <summary>
        /// Creates a behaviour that allows points to be selected by mouse input...
        /// </summary>
        /// <param name="view"></param>
        /// <returns></returns>
        public static IMouseButtonBehaviour CreateShiftClickPointSelectionBehaviour(IViewable<ITranslatableViewModel> view)
        {
            // Default settings: shift-click adds to the selection.
            var toReturn = new ShiftClickPointSelectionBehaviour(view);

            return toReturn;
        }

        /// <summary>
        /// Creates a behaviour that allows individual points to be selected by a click
        /// which discards previously existing selections and requires no movement during the click
        /// </summary>
        /// <param name="view"></param>
        /// <returns></returns>
        public static IMouseButtonBehaviour CreateClickPointSelectionBehaviour(IViewable<ITranslatableViewModel> view)
        {
            // Same behaviour type as shift-click, configured so a plain stationary click replaces
            // the selection.
            var toReturn = new ShiftClickPointSelectionBehaviour(view)
            {
                UseShiftClick = false,
                MaintainSelection = false,
                MakePointSelectionOnStationaryClickOnly = true,
            };

            return toReturn;
        }

        /// <summary>
        /// Creates a behaviour that allows individual points to be reported by a click
        /// which discards previously existing selections and requires no movement during the click
        /// </summary>
        /// <param name="view"></param>
        /// <returns></returns>
        public static IMouseButtonBehaviour CreateClickPointReportBehaviour(IViewable<ITranslatableViewModel> view)
        {
            // Same as click selection, but the picked point is reported instead of added to the
            // selection.
            var toReturn = new ShiftClickPointSelectionBehaviour(view)
            {
                UseShiftClick = false,
                MaintainSelection = false,
                MakePointSelectionOnStationaryClickOnly = true,
                ReportDontSelect = true
            };

            return toReturn;
        }

        public static IMouseButtonBehaviour CreateRotateAndWarpBehaviour(IViewable<ITranslatableViewModel> view)
        {
            // Rotation and warp act on a translatable model, so this needs the richer view
            // interface.
            var toReturn = new RotateAndWarpMouseBehaviour(view);

            return toReturn;
        }
        public static IMouseButtonBehaviour CreateZoomBehaviour(IViewable<IViewModel> view)
        {
            // Zoom needs only the basic view model.
            return new ZoomMouseButtonBehaviour(view);
        }

        public static IMouseButtonBehaviour CreatePanBehaviour(IViewable<IViewModel> view)
        {
            // Uses the default pan sensitivity of 0.1.
            return new PanMouseBehaviour(view);
        }

        public static IMouseButtonBehaviour CreatePanBehaviour(IViewable<IViewModel> view, Double sensitivity)
        {
            // Sensitivity scales pixel deltas: 0.5 turns a 20 pixel drag into a pan of 10.
            return new PanMouseBehaviour(view, sensitivity);
        }



        /// <summary>
        /// Creates an extruded polygon vertex move selector
        /// </summary>
        /// <param name="view"></param>
        /// <returns></returns>
        public static IMouseButtonBehaviour CreateExtrudedVertexSelectionBehaviour(IViewable<IExtrudedPolygonViewModel> view)
        {
            // Press selects a vertex, drag moves it, release clears the selection.
            return new ExtrudedPolygonVertexMoveSelectionMouseBehaviour(view);
        }

        public static IMouseButtonBehaviour CreateClearExtrudedVertexSelectionBehaviour(IViewable<IExtrudedPolygonViewModel> view)
        {
            // Only clears the vertex selection on release.
            return new ClearExtrudedPolygonVertexSelectionMouseBehaviour(view);
        }

        public static IMouseButtonBehaviour CreateDeleteExtrudedVertexSelectionBehaviour(IViewable<IExtrudedPolygonViewModel> view)
        {
            // Deletes the vertex under the cursor on release.
            return new ExtrudedPolygonVertexDeletionMouseBehaviour(view);
        }

        public static IMouseButtonBehaviour CreateInsertExtrudedVertexBehaviour(IViewable<IExtrudedPolygonViewModel> view)
        {
            // Press inserts a vertex, drag moves it, release clears the selection.
            return new ExtrudedPolygonVertexInsertionMouseBehaviour(view);
        }
    }
}
