/*
 * The full view model for a 3D point viewer, combining the viewer, context-menu, selection,
 * translation and extruded-polygon contracts. On top of those it adds layer management and
 * settable boundaries and floors. It also switches between selection modes: click, rectangle,
 * polygon, boundary and profile. It controls camera locks and the orthographic view, and raises
 * events when the selection or the current boundary updates.
 */
using PointsLib;
using PointsLib.CAD;
using PointsLib.Monitoring;
using PointsLib.Rendering;
using System;
using System.Collections.Generic;
using System.Drawing;
using UserInterfaceLibrary.Enumerations;
using UserInterfaceLibrary.Graphics;
using UserInterfaceLibrary._3DViewer.UIBehaviours;

namespace UserInterfaceLibrary._3DViewer
{
    /// <summary>
    /// SelectionPoint(I2DCoordinate, bool) and ReportPosition(I2DCoordinate) are declared in both
    /// I3DSelectableViewModel and ITranslatableViewModel. Because their signatures are identical,
    /// one implicit implementation satisfies both.
    /// </summary>
    public interface IPoint3DViewModel : IViewModel, I3DViewerViewModel, IContextMenuViewModel, I3DSelectableViewModel, ITranslatableViewModel, IExtrudedPolygonViewModel, IDisposable
    {
        event EventHandler<PointSelectionUpdatedEventArgs> PointSelectionUpdated;
        event EventHandler CurrentBoundaryUpdated;

        I3DExtent VisibleExtent { get; }

        void AddLayer(IPointViewLayer layer);
        void RemoveLayer(string name);

        /// <summary>
        /// 'new' re-declares Boundaries and Floors with setters, hiding the read-only versions in
        /// I3DViewerViewModel.
        /// </summary>
        new IEnumerable<IBoundingBoxViewLayer> Boundaries { get; set; }
        new IEnumerable<IViewLayer> Floors { get; set; }

        bool CanUpdateViewCentreForFloor { get; }

        PlanarSelector CurrentSelectionBox { get; }

        bool IsLayerSelectorVisible { get; }
        bool IsLayerSelectorEnabled { get; }
        /// <summary>
        /// Unlike the other view flags, IsOrthographic has a setter.
        /// </summary>
        bool IsOrthographic { get; set; }

        void SetDefaultCameraLockBehaviour();
        void RemoveAllLayers();

        void ShiftClickPointSelectionMode();

        /// <summary>
        /// Changes the left mouse button behaviour to SelectionPointMouseBehaviour
        /// and sets the polygonSelectionBehaviour flag to false.
        /// </summary>
        void ClickPointSelectionMode();
        void ClickPointReportMode();
        void PanOnlyModeOn();
        /// <summary>
        /// fixView defaults to false here. The same optional flag appears on the boundary, profile,
        /// rectangular and polygonal mode calls.
        /// </summary>
        void RestoreDefaultSelectionMethod(bool fixView = false);
        void ClearSelectedPoints();
        /// <summary>
        /// maxZ and minZ are nullable and default to null, so callers can omit the Z limits
        /// entirely.
        /// </summary>
        void UpdateBoundingBox(bool isBoundingBoxVisible, bool suppress, float? maxZ = null, float? minZ = null);
        /// <summary>
        /// boundaryColourOverride is a nullable Color defaulting to null. isPolygonalSelection
        /// defaults to false.
        /// </summary>
        void BoundarySelectionModeOn(Color? boundaryColourOverride = null, bool fixView = false, bool isPolygonalSelection = false);
        /// <summary>
        /// selectionWidth defaults to 0.1. UpdateProfileWidth takes the same float width.
        /// </summary>
        void ProfileSelectionModeOn(Color? boundaryColourOverride = null,  bool fixView = false, float selectionWidth = 0.1f);
        void UpdateProfileWidth(float selectionWidth);
        Line3D GetProfileLine();

        void RectangularSelectionModeOn(bool fixView = false);
        void PolygonalSelectionModeOn(bool fixView = false);

        void SetTopDownOrthgraphicView();
        void SetNoLeftClickBehaviour();

        void ReleaseView();

        /// <summary>
        /// Takes settable point providers keyed by string. deleteLayers defaults to false.
        /// </summary>
        void UpdateLayersFromList(Dictionary<string, I3DViewerSettablePointProvider<IMonitorable>> updateLayers, bool deleteLayers = false);
    }
}
