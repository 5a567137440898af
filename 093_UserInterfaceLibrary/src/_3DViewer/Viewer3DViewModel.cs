/*
 * Acts as the view model behind a 3D point viewer. It holds point layers, boundary (extruded
 * polygon) layers and floor layers, keeps a view centre and bounding radius derived from them, and
 * passes selection, picking and vertex-editing requests on to those layers. Screen coordinates
 * from the mouse behaviours are turned into world positions or rays through the attached view's
 * camera. Results come back through the PointSelectionUpdated, CurrentBoundaryUpdated and
 * VertexDeletionStatusChanged events. SetViewable must run before any member that uses the camera
 * or UIBehaviour, and RestoreDefaultSelectionMethod puts back the mouse behaviours that
 * SetViewable captured.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using MathsLib;
using PointsLib;
using PointsLib.CAD;
using PointsLib.Maths;
using PointsLib.Monitoring;
using PointsLib.Rendering;
using UserInterfaceLibrary._3DViewer.Layers;
using UserInterfaceLibrary.Graphics;
using UserInterfaceLibrary.MVVMComponents;
using UserInterfaceLibrary.Styles;

namespace UserInterfaceLibrary._3DViewer
{
    /// <summary>
    /// Point layers added here are disposed by this class when they are removed or when the view
    /// model is disposed. Boundary and floor layers are only referenced, never disposed. Most
    /// operations go through the private Camera property, which throws until a view has been
    /// attached.
    /// </summary>
    public class Viewer3DViewModel : ViewModel, IPoint3DViewModel, I3DViewerViewModel, IContextMenuViewModel, I3DSelectableViewModel, ITranslatableViewModel, IExtrudedPolygonViewModel, IDisposable
    {
        /// <summary>
        /// Size given to SelectedPointSize while a point or profile selection mode is active.
        /// RestoreDefaultSelectionMethod sets it back to s_DefaultPointSize.
        /// </summary>
        private const float s_SelectedPointSize = 10f;
        private const float s_DefaultPointSize = 0.5f;
        /// <summary>
        /// Divisor used by CalculateAcceptableClickDistanceTolerance: the world length of the
        /// screen diagonal is divided by this value to get the largest distance a click may be from
        /// a vertex or edge and still hit it.
        /// </summary>
        private const double s_VertexSelectionTolerance = 110; // A measure of what we consider an "acceptable" amount of pixels from a 
                                                               // selected edge or point to trigger a vertex selection
        public event EventHandler? CurrentBoundaryUpdated;
        /// <summary>
        /// Raised with the points gathered by the click, polygon and specific-point selection
        /// paths. The single-click path raises it even when no point was hit, passing an empty
        /// list.
        /// </summary>
        public event EventHandler<PointSelectionUpdatedEventArgs>? PointSelectionUpdated;
        /// <summary>
        /// Reports the outcome of each click in vertex-deletion mode: a vertex was selected, a
        /// vertex was deleted, or the polygon is too small to lose a vertex.
        /// </summary>
        public event EventHandler<Enumerations.VertexDeletionResult>? VertexDeletionStatusChanged;

        /// <summary>
        /// Holds the last selector built by CreatePlanarSelector. It is not cleared when a
        /// selection mode ends.
        /// </summary>
        public PlanarSelector? CurrentSelectionBox { get; private set; }
        /// <summary>
        /// Adds up PointCount over every layer, whether visible or not.
        /// </summary>
        public long TotalPointCount => Layers.Sum(x => x.PointCount);
        public I3DExtent VisibleExtent => Extent3D.From(this);
        /// <summary>
        /// Returns the Z limit passed to UpdateBoundingBox while the box is shown. If the box is
        /// hidden, or no limit was given (stored as NaN), it falls back to the top of the visible
        /// extent.
        /// </summary>
        public float BoundingBoxMaxZ
        {
            get => m_BoundingBoxVisible && !float.IsNaN(m_BoundingBoxMaxZ)
                        ? m_BoundingBoxMaxZ
                        : VisibleExtent.MaxZ;
        }
        /// <summary>
        /// Mirrors BoundingBoxMaxZ for the lower Z limit, with the same NaN fallback to the visible
        /// extent.
        /// </summary>
        public float BoundingBoxMinZ
        {
            get => m_BoundingBoxVisible && !float.IsNaN(m_BoundingBoxMinZ)
                        ? m_BoundingBoxMinZ
                        : VisibleExtent.MinZ;
        }

        public float PointSize
        {
            get => m_PointSize;
            set
            {
                // Clamps the size to a floor of 0.25. For example, setting 0.1 stores 0.25, while
                // 0.3 is stored unchanged.
                m_PointSize = (value < 0.25f) ? 0.25f : value;
                notifyPropertyChanged(nameof(PointSize));

            }
        }
        public float SelectedPointSize { get; private set; }

        public IReadOnlyCollection<Menus.WPFMenuItem>? ContextMenuItems
        {
            get => m_ContextMenuItems;
            set
            {
                // Copies the incoming items into a new list, so later changes to the caller's
                // collection do not reach the menu.
                m_ContextMenuItems = value!.ToList();
                notifyPropertyChanged(nameof(ContextMenuItems));
            }
        }

        public bool IsContextMenuVisible
        {
            get => m_IsContextMenuVisible;
            set
            {
                m_IsContextMenuVisible = value;
                notifyPropertyChanged(nameof(IsContextMenuVisible));
            }
        }

        /// <summary>
        /// The selector is only worth showing when it is enabled and there is more than one layer
        /// to choose from. That is why every change to the layers also raises a notification for
        /// this property.
        /// </summary>
        public bool IsLayerSelectorVisible => m_IsLayerSelectorEnabled && Layers.Count() > 1;

        public bool IsLayerSelectorEnabled
        {
            get => m_IsLayerSelectorEnabled;
            set
            {
                m_IsLayerSelectorEnabled = value;
                notifyPropertyChanged(nameof(IsLayerSelectorEnabled));
                notifyPropertyChanged(() => IsLayerSelectorVisible);
            }
        }

        public IEnumerable<IPointViewLayer> Layers => m_Layers;
        /// <summary>
        /// Boundary layers are drawn and can be edited as extruded polygons. Their change events
        /// feed the same recompute-and-repaint handler as the point layers.
        /// </summary>
        public IEnumerable<IBoundingBoxViewLayer> Boundaries
        {
            get => m_Boundaries;
            set
            {
                // Handlers are detached before the list is cleared, so replaced boundaries no
                // longer trigger recomputes. Passing null leaves the list empty.
                foreach (var l in m_Boundaries)
                {
                    l.ViewLayerChanged -= LayerViewLayerChanged;
                }
                m_Boundaries.Clear();
                m_Boundaries.AddRange(value ?? Enumerable.Empty<IBoundingBoxViewLayer>());
                foreach (var l in m_Boundaries)
                {
                    l.ViewLayerChanged += LayerViewLayerChanged;
                }
                m_view?.Paint();
                notifyPropertyChanged(nameof(Boundaries));
            }
        }
        /// <summary>
        /// Floor layers are not subscribed to change events. They only take part in centring, when
        /// no point layers exist.
        /// </summary>
        public IEnumerable<IViewLayer> Floors
        {
            get => m_Floors;
            set
            {
                m_Floors.Clear();
                m_Floors.AddRange(value ?? Enumerable.Empty<IViewLayer>());
                // UpdateViewCentre prefers point layers, so a new floor only recentres the view
                // when there are none.
                if (CanUpdateViewCentreForFloor)
                {
                    UpdateViewCentre();
                }
                m_view?.Paint();
                notifyPropertyChanged(nameof(Floors));
            }
        }

        /// <summary>
        /// Outline drawn as the current selection or bounding box. It is set to null when the
        /// outline should disappear.
        /// </summary>
        public I3DPointSet<IColourable3DPoint>? CurrentBoundaryPoints { get; set; }
        public Color CurrentBoundaryColour { get; private set; } 
        readonly Color s_DefaultBoundaryColour = StyleComponent.DefaultViewerBoundaryColor;
        private IViewable<IPoint3DViewModel>? m_view;
        private readonly List<IPointViewLayer> m_Layers = new List<IPointViewLayer>();
        private readonly List<IBoundingBoxViewLayer> m_Boundaries = new List<IBoundingBoxViewLayer>();
        private readonly List<IViewLayer> m_Floors = new List<IViewLayer>();
        private MathsLib.Vector3d m_CentralCoordinate;
        private double m_BoundingRadius;
        private double m_DefaultPanSensitivity = 0.1;
        private IReadOnlyList<Menus.WPFMenuItem>? m_ContextMenuItems;
        private float m_PointSize;
        private bool m_IsLayerSelectorEnabled;
        private bool m_IsContextMenuVisible;
        private UIBehaviours.IMouseButtonBehaviour m_DefaultLeftClickBehaviour;
        private UIBehaviours.IMouseButtonBehaviour m_DefaultRightClickBehaviour;
        private float m_BoundingBoxMaxZ;
        private float m_BoundingBoxMinZ;
        private bool m_BoundingBoxVisible;
        /// <summary>
        /// Projection mode recorded when the top-down view is entered.
        /// RestoreDefaultSelectionMethod switches back to it, and the value is kept afterwards.
        /// </summary>
        private bool? m_ProjectionPriorToBoundarySelection;
        /// <summary>
        /// Layer that currently owns the selected vertex in vertex editing. Null means no vertex is
        /// selected, and vertex moves are then ignored.
        /// </summary>
        private IExtrudedPolygonLayer<IColourable3DPoint>? m_LayerWithSelectedVertex;
        /// <summary>
        /// Snapshot of the camera locks taken by SetDefaultCameraLockBehaviour.
        /// RestoreDefaultSelectionMethod reapplies it when fixView is false.
        /// </summary>
        private CameraLockState? m_DefaultCameraBehaviour;

        /// <summary>
        /// True only while there are no point layers at all; their visibility is not checked.
        /// </summary>
        public bool CanUpdateViewCentreForFloor => !Layers.Any();
        public UIBehaviours.IViewerUIBehaviour UIBehaviour { get; private set; }
        public bool IsOrthographic
        {
            // Compares against the library's ProjectionType.Othographic member, spelled as it
            // stands.
            get => Camera.ProjectionMode == ProjectionType.Othographic;
            set
            {
                var newProjection = value ? ProjectionType.Othographic : ProjectionType.Perspective;
                // SetProjection is only called when the mode actually changes, so setting the
                // current value does nothing.
                if (newProjection != Camera.ProjectionMode)
                {
                    Camera.SetProjection(newProjection);
                }
            }
        }
        public double BoundingRadius => m_BoundingRadius;
        public Vector3d CentralCoordinate => m_CentralCoordinate;

        /// <summary>
        /// Every camera operation in this class goes through here. Any of them called before
        /// SetViewable therefore throws a NullReferenceException.
        /// </summary>
        private ICamera Camera
        {
            get
            {
                ICamera? camera = m_view?.Camera;
                if (camera is null)
                {
                    throw new NullReferenceException("View is not set");
                }
                return camera;
            }
        }
        /// <summary>
        /// Construction goes only through Create. No view is attached yet, so UIBehaviour stays
        /// null until SetViewable runs.
        /// </summary>
        private Viewer3DViewModel()
            : base(false)
        {
            ContextMenuItems = Enumerable.Empty<Menus.WPFMenuItem>().ToList();
            m_PointSize = s_DefaultPointSize;
            m_BoundingBoxMaxZ = 0;
            m_BoundingBoxMinZ = 0;
            m_BoundingBoxVisible = false;
            SelectedPointSize = s_DefaultPointSize;
            m_IsLayerSelectorEnabled = false;
            CurrentBoundaryColour = s_DefaultBoundaryColour;
        }

        /// <summary>
        /// Builds the view model and registers the given layers. Null entries and a null collection
        /// are skipped.
        /// </summary>
        public static Viewer3DViewModel Create(ICollection<IPointViewLayer>? layers = null)
        {
            var viewModel = new Viewer3DViewModel();
            viewModel.TryAddLayers(layers);
            return viewModel;
        }

        /// <summary>
        /// Sets the view first, because the centre update and the behaviour factories below both
        /// use it. The default left and right mouse behaviours are then captured, so
        /// RestoreDefaultSelectionMethod can put them back after a selection mode.
        /// </summary>
        internal void SetViewable(IViewable<IPoint3DViewModel> view)
        {
            m_view = view ?? throw new ArgumentNullException(nameof(view));
            UpdateViewCentre();
            UIBehaviour = new UIBehaviours.ViewerUIBehaviour
            {
                RightMouseButtonBehaviour = UIBehaviours.MouseButtonBehaviourFactory.CreatePanBehaviour(view, m_DefaultPanSensitivity),
                BothMouseButtonBehaviour = UIBehaviours.MouseButtonBehaviourFactory.CreateZoomBehaviour(view),
                LeftMouseButtonBehaviour = UIBehaviours.MouseButtonBehaviourFactory.CreateRotateAndWarpBehaviour(view),
                ScrollWheelBehaviour = new UIBehaviours.ZoomScrollWheelBehaviour(view),
                KeyboardBehaviour = UIBehaviours.KeyboardBehaviourFactory.CreateStandardKeyboardBehaviour(view)
            };
            (m_DefaultLeftClickBehaviour, m_DefaultRightClickBehaviour) = (UIBehaviour.LeftMouseButtonBehaviour, UIBehaviour.RightMouseButtonBehaviour);
        }

        /// <summary>
        /// Takes a snapshot of the camera's current locks. Call it once the camera is configured,
        /// so later restores return to that state.
        /// </summary>
        public void SetDefaultCameraLockBehaviour()
        {
            m_DefaultCameraBehaviour = new CameraLockState(Camera);
        }

        /// <summary>
        /// Brings the layer set in line with a name-keyed dictionary of providers. Layers whose
        /// names are missing are either removed and disposed, or hidden when deleteLayers is false.
        /// Layers whose names are present are made visible, and names with no layer yet get a new
        /// layer built by ViewLayerFactory.
        /// </summary>
        public void UpdateLayersFromList(Dictionary<string, I3DViewerSettablePointProvider<IMonitorable>> updateLayers, bool deleteLayers = false)
        {
            // Remove old, previously shown layers by setting visibility to False
            var removedLayers = Layers.Where(l => !updateLayers.ContainsKey(l.LayerName));
            // removedLayers is a deferred query over Layers. TryRemoveLayers turns it into a list
            // before removing anything, which avoids changing m_Layers while the query is still
            // running over it.
            if (deleteLayers)
                TryRemoveLayers(removedLayers);
            else
                removedLayers.Iterate(x => x.IsVisible = false);
            
            // Set visibility for sections which are in the update layers, and otherwise already exist as 'Layers'
            Layers.Where(l => updateLayers.ContainsKey(l.LayerName))
                  .Iterate(l => l.IsVisible = true);

            // Get list of existing layer names that are also in the update layer list 
            var existingKeys = new HashSet<string>(Layers.Select(x => x.LayerName));
            // Also deferred: it is evaluated inside TryAddLayers, against the name set captured
            // just above.
            var newSections = updateLayers.Where(ul => !existingKeys.Contains(ul.Key));

            TryAddLayers(
                newSections.Select(kv => ViewLayerFactory.CreateViewLayerForPoints(kv.Key, kv.Value))
                );
             
            notifyPropertyChanged(() => Layers);
            notifyPropertyChanged(() => IsLayerSelectorVisible);
            // Calls the layer-changed handler directly so the centre and radius are recomputed and
            // the view repaints once for the whole batch.
            LayerViewLayerChanged(null, null);
            // Forces a full garbage collection after layers may have been disposed and replaced.
            GC.Collect();
        }

        public void AddLayer(IPointViewLayer layer)
        {
            // Notifications and the repaint only happen when the layer was actually added. A null
            // layer adds nothing.
            if (TryAddLayers([layer]) > 0)
            {
                notifyPropertyChanged(() => Layers);
                notifyPropertyChanged(() => IsLayerSelectorVisible);
                LayerViewLayerChanged(null, null);
            }
        }

        public void RemoveLayer(string name)
        {
            if (string.IsNullOrEmpty(name))
            {
                throw new ArgumentNullException(nameof(name));
            }
            // Take(1) limits removal to the first layer with that name. The layer is disposed as
            // well as removed.
            if (TryRemoveLayers(Layers.Where(x => x.LayerName == name).Take(1)))
            {
                notifyPropertyChanged(() => Layers);
                notifyPropertyChanged(() => IsLayerSelectorVisible);
                LayerViewLayerChanged(null, null);
            }
        }

        /// <summary>
        /// Disposes every point layer and notifies bindings. The view centre is not recomputed
        /// here.
        /// </summary>
        public void RemoveAllLayers()
        {
            DisposeAllLayers();
            notifyPropertyChanged(() => Layers);
            notifyPropertyChanged(() => IsLayerSelectorVisible);
        }

        public void SelectPointsFrom2D(I2DCoordinate topLeft, I2DCoordinate topRight, I2DCoordinate bottomLeft, I2DCoordinate bottomRight)
        {
            // A drag counts as an area only when topLeft and bottomRight differ in both X and Y.
            // For example, a drag from (10,10) to (10,50) has equal X values, so it becomes a
            // single-point selection at topLeft.
            if (topLeft.X != bottomRight.X && topLeft.Y != bottomRight.Y)
            {
                SelectionArea(topLeft, topRight, bottomLeft, bottomRight);
            }
            else
            {
                SelectionPoint(topLeft, false);
            }
            m_view?.Paint();
        }
        public void SelectOrthographicPointsFrom2D(I2DCoordinate topLeft, I2DCoordinate topRight, I2DCoordinate bottomLeft, I2DCoordinate bottomRight)
        {
            if (topLeft.X != bottomRight.X && topLeft.Y != bottomRight.Y)
            {
                // Corners are listed as top-left, top-right, bottom-right, bottom-left, so
                // consecutive vertices trace the outline rather than crossing it.
                var vertices = new[] {
                    Transformation2DTo3D(topLeft),
                    Transformation2DTo3D(topRight),
                    Transformation2DTo3D(bottomRight),
                    Transformation2DTo3D(bottomLeft),
                };
                // This branch only shows the rectangle as a boundary outline. It does not change
                // layer selections here.
                DisplayOrthographicPolygonalSelection(vertices);
            }
            else
            {
                SelectOrthographicPointsFrom2DPoint(topLeft);
            }
        }

        /// <summary>
        /// Unprojects the click and passes only its X and Y to every layer, including hidden ones,
        /// so each layer picks by plan position alone.
        /// </summary>
        public void SelectOrthographicPointsFrom2DPoint(I2DCoordinate point)
        {
            I3DCoordinate pt = Transformation2DTo3D(point);
            foreach (var layer in Layers) 
            {
                layer.SingleSelectionFromXY(CoordinateFactory.Create2DCartesian(pt.X, pt.Y));
            }
            m_view?.Paint();
        }

        public void DisplayOrthographicPolygonalSelection(IEnumerable<I3DCoordinate> vertices)
        {
            // Each vertex takes the current boundary colour, which is set by
            // BoundarySelectionModeOn.
            var boundary = vertices.Select(x => CoordinateFactory.CreateColourable3DCartesian(x.X, x.Y, x.Z, CurrentBoundaryColour.R, CurrentBoundaryColour.G, CurrentBoundaryColour.B));
            CurrentBoundaryPoints = boundary.AsI3DPointSet();
            // Raised with a null sender and null arguments here, so handlers must not rely on
            // either.
            CurrentBoundaryUpdated?.Invoke(null, null);
            m_view?.Paint();
        }

        /// <summary>
        /// When a box is requested and some layer is visible, it stores a green rectangle at Z = 0
        /// spanning the visible extent in X and Y. The Z limits are stored separately, with NaN
        /// standing for an omitted limit. Otherwise the outline is cleared. suppress skips the
        /// repaint so the caller can batch changes.
        /// </summary>
        public void UpdateBoundingBox(bool isBoundingBoxVisible, bool suppress, float? maxZ = null, float? minZ = null)
        {
            if(Layers.Any(l=>l.IsVisible) && isBoundingBoxVisible)
            {
                var e = VisibleExtent;
                CurrentBoundaryPoints = new IColourable3DPoint[]
                {
                    CoordinateFactory.CreateColourable3DCartesian(e.MinX, e.MinY, 0, 0, 255, 0),
                    CoordinateFactory.CreateColourable3DCartesian(e.MinX, e.MaxY, 0, 0, 255, 0),
                    CoordinateFactory.CreateColourable3DCartesian(e.MaxX, e.MaxY, 0, 0, 255, 0),
                    CoordinateFactory.CreateColourable3DCartesian(e.MaxX, e.MinY, 0, 0, 255, 0),
                }.AsI3DPointSet();

                m_BoundingBoxMaxZ = maxZ ?? float.NaN;
                m_BoundingBoxMinZ = minZ ?? float.NaN;
                m_BoundingBoxVisible = true;
            }
            else
            {
                CurrentBoundaryPoints = null;
                m_BoundingBoxVisible = false;
            }
            if(!suppress)
            {
                m_view?.Paint();
            }
        }

        public PolygonalSelector CreatePolygonalSelector()
        {
            // The selector works against a projection of the current camera and view, so it has to
            // be created while the view is attached.
            return new PolygonalSelector(Camera.CreateProjectionCamera(m_view));
        }

        /// <summary>
        /// Works in three ways. If only a report is wanted and nobody listens, it does nothing. If
        /// nobody listens, it updates selections without collecting points. Otherwise it collects
        /// points and raises PointSelectionUpdated, either leaving selections alone in report-only
        /// mode or updating them. Every layer is used, visible or not.
        /// </summary>
        public void FinalisePolygonalSelection(PolygonalSelector poly, bool reportPointsOnly = false)
        {
            if(poly == null)
            {
                throw new ArgumentNullException(nameof(poly));
            }
            if (reportPointsOnly && PointSelectionUpdated is null)
            {
                return; // No need to do any work if they aren't handling the event.
            }
            if(PointSelectionUpdated is null)
            {
                // If the user does not need point numbers and the event has no subscribers
                // just update the selections without bothering to get the points updated.
                Layers.Iterate(layer => layer.UpdateSelectionFromPolygonalSelector(poly));
            }
            else
            {
                List<I3DCoordinate> selectedPoints = new List<I3DCoordinate>();
                if (reportPointsOnly)
                {
                    Layers.Iterate(layer => selectedPoints.AddRange(layer.GetSelectionFromPolygonSelector(poly)));
                }
                else
                {
                    Layers.Iterate(layer => selectedPoints.AddRange(layer.UpdateSelectionFromPolygonalSelectorWithReturn(poly)));
                }
                PointSelectionUpdated?.Invoke(this, new PointSelectionUpdatedEventArgs(selectedPoints));
            }
        }

        /// <summary>
        /// Casts a ray from the camera through the clicked point. It then retargets the camera at
        /// the intersection, over all visible layers with a defined centre, that lies closest to
        /// that ray. If no such layer exists, the target is left unchanged.
        /// </summary>
        public void SetViewCentreFrom2D(I2DCoordinate point)
        {
            var pos = Transformation2DTo3D(point);
            // The direction must be unit length, because the perpendicular-distance formula below
            // projects onto it.
            var direction = (pos.AsVector3d() - Camera.CameraPosition).Normalised;
            var startPosition = Camera.CameraPosition;
            if (Layers.Any(ly => ly.HasDefinedCentre && ly.IsVisible))
            {
                var target = Layers.Where(ly => ly.HasDefinedCentre && ly.IsVisible)
                                   .Select(ly => ly.GetLineIntersectionPoint(startPosition, direction))
                                   .MinElement(vec =>
                                   {
                                       // r minus its projection on the direction is the part of r
                                       // perpendicular to the ray. For example, with start
                                       // (0,0,10), direction (0,0,-1) and hit (3,4,0): r =
                                       // (-3,-4,10), r·d = -10, and the perpendicular part is
                                       // (-3,-4,0), with squared length 25.
                                       var r = startPosition - vec;
                                       return (r - r.Dot(direction) * direction).SqMagnitude;
                                   });
                Camera.SetTarget(target);
            }
        }

        public void SetViewCentreFrom3D(I3DCoordinate point)
        {
            Camera.SetTarget(point.AsVector3d());
        }

        public void SetView(Vector3d cameraPosition, Vector3d target)
        {
            Camera.SetPosition(cameraPosition);
            Camera.SetTarget(target);
        }

        public void ReleaseView()
        {
            // Clears every camera lock, whatever the stored default lock state is.
            Camera.Unlock(CameraLocks.All);
        }

        /// <summary>
        /// Always replaces the live right-button pan behaviour. With updateDefaultSensitivity, it
        /// also rebuilds the stored default so RestoreDefaultSelectionMethod keeps the new
        /// sensitivity.
        /// </summary>
        public void SetPanSensitivity(double sensitivity, bool updateDefaultSensitivity = false)
        {
            if(updateDefaultSensitivity)
            {
                m_DefaultPanSensitivity = sensitivity;
                m_DefaultRightClickBehaviour = UIBehaviours.MouseButtonBehaviourFactory.CreatePanBehaviour(m_view, m_DefaultPanSensitivity);
            }
            UIBehaviour.RightMouseButtonBehaviour = UIBehaviours.MouseButtonBehaviourFactory.CreatePanBehaviour(m_view, sensitivity);
        }

        public PlanarSelector CreatePlanarSelector(I2DCoordinate topLeft, I2DCoordinate topRight, I2DCoordinate bottomLeft, I2DCoordinate bottomRight, I3DCoordinate camera_position)
        {
            // The selection is an infinitely long prism bounded by four planes, each of which
            // passes through the camera position and one edge of the selected rectangle.
            var pt_br = Transformation2DTo3D(bottomRight);
            // Each screen corner is unprojected into world space. Together with the camera
            // position, these points define the side planes.
            var pt_tr = Transformation2DTo3D(topRight);
            var pt_tl = Transformation2DTo3D(topLeft);
            var pt_bl = Transformation2DTo3D(bottomLeft);
            var camera = camera_position;

            // The centre of the four unprojected corners is the reference point used to orient the
            // planes. The vector from the camera to it becomes the selector's viewing direction.
            var viewAverage = new[] { pt_tr, pt_bl, pt_br, pt_tl }.Average(pt => pt.AsVector3d());
            var cameraDirection = viewAverage - camera.AsVector3d();

            // Fit the four planes through the camera position and each edge of the selection.
            var plane1 = PlaneFitting.FitPlaneToPoints(new[] { camera, pt_tl, pt_tr }.AsI3DPointSet());
            var plane2 = PlaneFitting.FitPlaneToPoints(new[] { camera, pt_bl, pt_br }.AsI3DPointSet());
            var plane3 = PlaneFitting.FitPlaneToPoints(new[] { camera, pt_tl, pt_bl }.AsI3DPointSet());
            var plane4 = PlaneFitting.FitPlaneToPoints(new[] { camera, pt_tr, pt_br }.AsI3DPointSet());

            // Opposite planes must face opposite ways relative to the centre of the selection;
            // where they face the same way, flip the normal vector.
            plane2 = Math.Sign(plane2.Normal.Dot(plane2.PointOnPlane.AsVector3d() - viewAverage)) != Math.Sign(plane1.Normal.Dot(plane1.PointOnPlane.AsVector3d() - viewAverage))
                    ? plane2
                    : new(plane2.PointOnPlane, -plane2.Normal);

            // Same orientation check for the left and right pair, flipping the right plane when
            // needed.
            plane4 = Math.Sign(plane4.Normal.Dot(plane4.PointOnPlane.AsVector3d() - viewAverage)) != Math.Sign(plane3.Normal.Dot(plane3.PointOnPlane.AsVector3d() - viewAverage))
                    ? plane4
                    : new(plane4.PointOnPlane, -plane4.Normal);

            // The planes are built from the camera_position argument, but the selector receives
            // the live camera position. SelectionArea passes the live position, so the two agree
            // on that path.
            var sel = new PlanarSelector(plane1, plane2, plane3, plane4, cameraDirection, Camera.CameraPosition);
            // Records the screen corners and camera position the selector was built from,
            // alongside its planes.
            sel.SetCreationInfo(topLeft, topRight, bottomLeft, bottomRight, camera_position);
            // Kept so CurrentSelectionBox reflects the most recent rectangle.
            CurrentSelectionBox = sel;
            return sel;
        }

        public Bitmap GetScreenshot()
        {
            // Uses the view's own screenshot, or a blank bitmap the size of the view if it returns
            // null.
            return m_view?.TakeScreenShot() ?? new Bitmap(m_view.Width, m_view.Height);
        }

        /// <summary>
        /// Swaps only the left button. With fixView, the camera is also fully locked until
        /// RestoreDefaultSelectionMethod releases it.
        /// </summary>
        public void RectangularSelectionModeOn(bool fixView = false)
        {
            if (fixView)
            {
                Camera.Lock(CameraLocks.All);
            }
            // The new behaviour stays in place until another mode method or
            // RestoreDefaultSelectionMethod replaces it.
            UIBehaviour.LeftMouseButtonBehaviour = UIBehaviours.MouseButtonBehaviourFactory.CreateRectangularSelectionBehaviour(m_view);
        }

        public void PolygonalSelectionModeOn(bool fixView = false)
        {
            if (fixView)
            {
                Camera.Lock(CameraLocks.All);
            }
            // Same as the rectangular mode, but the left button draws a polygon, which is later
            // passed to FinalisePolygonalSelection.
            UIBehaviour.LeftMouseButtonBehaviour = UIBehaviours.MouseButtonBehaviourFactory.CreatePolygonalSelectionBehaviour(m_view);
        }
        public void BoundarySelectionModeOn(
            Color? boundaryColourOverride = null,
            bool fixView = false,
            bool isPolygonalSelection = false)
        {
            // The colour chosen here is the one DisplayOrthographicPolygonalSelection gives to the
            // outline vertices.
            CurrentBoundaryColour = boundaryColourOverride ?? s_DefaultBoundaryColour;
            // Switching to the top-down orthographic view records the previous projection, so
            // RestoreDefaultSelectionMethod can return to it.
            SetTopDownOrthgraphicView();
            if (isPolygonalSelection)
            {
                UIBehaviour.LeftMouseButtonBehaviour = UIBehaviours.MouseButtonBehaviourFactory.CreateOrthographicPolygonalSelectionBehaviour(m_view);
            }
            else
            {
                UIBehaviour.LeftMouseButtonBehaviour = UIBehaviours.MouseButtonBehaviourFactory.CreateOrthographicRectangularSelectionBehaviour(m_view);
            }
        }

        public void ProfileSelectionModeOn(Color? boundaryColourOverride = null, bool fixView = false, float selectionWidth = 0.1f)
        {
            // Enlarges selected points so the points picked along the profile stand out.
            SelectedPointSize = s_SelectedPointSize;  
            if (fixView)
            {
                Camera.Lock(CameraLocks.All);
            }
            // The factory's return value is cast to the profile behaviour, whose outline,
            // report-only and colour settings are set before it is installed.
            var selectionModeBehaviour = (UIBehaviours.ProfileSelection2DMouseBehaviour)UIBehaviours.MouseButtonBehaviourFactory.CreateProfileSelection2DBehaviour(m_view, selectionWidth);
            selectionModeBehaviour.IsSelectionAreaOutlineVisible = true;
            selectionModeBehaviour.ReportPointsOnly = true;
            if(boundaryColourOverride != null)
            {
                selectionModeBehaviour.SetBoundaryColour(boundaryColourOverride.Value);
            }

            UIBehaviour.LeftMouseButtonBehaviour = selectionModeBehaviour;
        }
        public void UpdateProfileWidth(float selectionWidth)
        {
            var behaviour = UIBehaviour.LeftMouseButtonBehaviour;
            // The exact type is compared, so the width is only changed while the profile behaviour
            // itself is on the left button. Otherwise the call does nothing.
            if (behaviour.GetType() != typeof(UIBehaviours.ProfileSelection2DMouseBehaviour))
            {
                return;
            }
            ((UIBehaviours.ProfileSelection2DMouseBehaviour)UIBehaviour.LeftMouseButtonBehaviour).SelectionWidth = selectionWidth;
        }

        public Line3D? GetProfileLine()
        {
            var behaviour = UIBehaviour.LeftMouseButtonBehaviour;
            // Returns null unless the profile behaviour is the current left-button behaviour.
            if (behaviour.GetType() != typeof(UIBehaviours.ProfileSelection2DMouseBehaviour))
            {
                return null;
            }
            return ((UIBehaviours.ProfileSelection2DMouseBehaviour)UIBehaviour.LeftMouseButtonBehaviour).Profile;
        }

        public void SetNoLeftClickBehaviour()
        {
            // Leaves the left button with a behaviour from CreateNoBehaviour. The right button and
            // the camera are untouched.
            UIBehaviour.LeftMouseButtonBehaviour = UIBehaviours.MouseButtonBehaviourFactory.CreateNoBehaviour();
        }

        public void SetTopDownOrthgraphicView()
        {
			// Point camera towards ground.
			Camera.SetDirection(new(0, 0, -1));
            // lock to orthogonal direction to get orthogonal projection.
            Camera.Lock(CameraLocks.Rotation);
            // store current projection type for exiting selection mode
            m_ProjectionPriorToBoundarySelection = IsOrthographic;
            // The previous projection is stored before switching. Calling this twice in a row
            // stores orthographic the second time.
            IsOrthographic = true;
        }

        public void ExtrudedVertexSelectionModeOn() {
            // Left clicks select boundary vertices, while the right button pans.
            UIBehaviour.LeftMouseButtonBehaviour = UIBehaviours.MouseButtonBehaviourFactory.CreateExtrudedVertexSelectionBehaviour(m_view);
            // allow panning around whilst we do our editing
            UIBehaviour.RightMouseButtonBehaviour = UIBehaviours.MouseButtonBehaviourFactory.CreatePanBehaviour(m_view);
        }

        public void ExtrudedVertexDeletionModeOn() {
            // Left clicks select and then delete vertices, while the right button clears the
            // vertex selection instead of panning.
            UIBehaviour.LeftMouseButtonBehaviour = UIBehaviours.MouseButtonBehaviourFactory.CreateDeleteExtrudedVertexSelectionBehaviour(m_view);
            UIBehaviour.RightMouseButtonBehaviour = UIBehaviours.MouseButtonBehaviourFactory.CreateClearExtrudedVertexSelectionBehaviour(m_view);
        }

        public void ExtrudedVertexInsertionModeOn() {
            // Left clicks insert a vertex on the nearest boundary edge, while the right button
            // pans.
            UIBehaviour.LeftMouseButtonBehaviour = UIBehaviours.MouseButtonBehaviourFactory.CreateInsertExtrudedVertexBehaviour(m_view);
            UIBehaviour.RightMouseButtonBehaviour = UIBehaviours.MouseButtonBehaviourFactory.CreatePanBehaviour(m_view);
        }

        public void PanOnlyModeOn()
        {
            UIBehaviour.LeftMouseButtonBehaviour = UIBehaviours.MouseButtonBehaviourFactory.CreateNoBehaviour();
            UIBehaviour.RightMouseButtonBehaviour = UIBehaviours.MouseButtonBehaviourFactory.CreatePanBehaviour(m_view);
        }

        public void ShiftClickPointSelectionMode()
        {
            UIBehaviour.LeftMouseButtonBehaviour = UIBehaviours.MouseButtonBehaviourFactory.CreateShiftClickPointSelectionBehaviour(m_view);
            SelectedPointSize = s_SelectedPointSize;
        }

        public void ClickPointSelectionMode() 
        {
            UIBehaviour.LeftMouseButtonBehaviour = UIBehaviours.MouseButtonBehaviourFactory.CreateClickPointSelectionBehaviour(m_view);
            SelectedPointSize = s_SelectedPointSize;
        }

        public void ClickPointReportMode()
        {
            UIBehaviour.LeftMouseButtonBehaviour = UIBehaviours.MouseButtonBehaviourFactory.CreateClickPointReportBehaviour(m_view);
            SelectedPointSize = s_SelectedPointSize;
        }

        /// <summary>
        /// Ends any selection mode. It sets locks (full lock, the stored default, or none),
        /// restores the earlier projection, clears the outline and tells listeners, and interrupts
        /// the active left-button behaviour before replacing it. It then resets the point size,
        /// reinstalls the behaviours captured in SetViewable, and repaints.
        /// </summary>
        public void RestoreDefaultSelectionMethod(bool fixView = false)
        {
            if (fixView)
            {
                 Camera.Lock(CameraLocks.All); 
            }
            else if (m_DefaultCameraBehaviour != null)
            {
                Camera.ResetLocks(m_DefaultCameraBehaviour);
            }
            else
            {
                Camera.Unlock(CameraLocks.All);
            }
            // Restore the projection type to whatever it was before entering boundary selection.
            if (m_ProjectionPriorToBoundarySelection.HasValue)
            {
                IsOrthographic = m_ProjectionPriorToBoundarySelection.Value;
            }
            CurrentBoundaryPoints = null;
            CurrentBoundaryUpdated?.Invoke(this, EventArgs.Empty);
            // Interrupting before the swap ends any gesture the outgoing behaviour still has in
            // progress.
            UIBehaviour.LeftMouseButtonBehaviour.Interrupt();
            SelectedPointSize = s_DefaultPointSize;
            UIBehaviour.LeftMouseButtonBehaviour = m_DefaultLeftClickBehaviour;
            UIBehaviour.RightMouseButtonBehaviour = m_DefaultRightClickBehaviour;

            m_view?.Paint();
        }

        public void ClearSelectedPoints()
        {
            Layers.Iterate(vl => vl.ClearSelectedPoints());
        }

        public void ClearVertexSelection()
        {
            // Only highlighted boundaries are cleared. A selection on a boundary that is no longer
            // highlighted stays in place.
            foreach(var boundary in GetHighlightedBoundaryLayers())
            {
                boundary.ClearSelection();
            }
            m_LayerWithSelectedVertex = null;
        }

        /// <summary>
        /// Unprojects the click to a world point, then picks along the ray through it.
        /// </summary>
        public void SelectionPoint(I2DCoordinate point, bool maintainCurrentSelection)
        {
            var point3d = Transformation2DTo3D(point);
            SelectionPoint(point3d, maintainCurrentSelection);
        }
        public void SelectionPoint(I3DCoordinate point, bool maintainCurrentSelection)
        {
            // The overloads all end here: the world point is turned into a ray before the visible
            // layers are asked to select.
            CalculateCorrectedPointAndDirection(point, out var originPoint, out var direction);
            SelectPoint(originPoint, direction, maintainCurrentSelection);
        }
        /// <summary>
        /// Asks each visible layer to select a given point. A layer that reports failure gives null
        /// and is skipped, and one that succeeds with a null list gives an empty one. The event is
        /// raised, and true returned, only when at least one point was gathered.
        /// </summary>
        public bool TrySelectSpecificPoint<T>(T point, bool maintainCurrentSelection) where T : I3DCoordinate
        {
            List<I3DCoordinate> selectedPoints = new List<I3DCoordinate>();
            foreach(
                var pointLayer in
                    Layers.Where(x=>x.IsVisible).Select(
                        vl => vl.TryUpdateSelectionUsingSpecificPoint(point, maintainCurrentSelection, out var selectionReturnPoints)
                            ? selectionReturnPoints ?? new List<I3DCoordinate>()
                            : null
                    )
                )
            {
                if (pointLayer is not null && pointLayer.Any())
                {
                    selectedPoints.AddRange(pointLayer);
                }
            }

            if(selectedPoints.Count == 0)
            {
                return false;
            }
            PointSelectionUpdated?.Invoke(this, new PointSelectionUpdatedEventArgs(selectedPoints!));
            return true;
        }

        public void ReportPosition(I2DCoordinate point)
        {
            var point3d = Transformation2DTo3D(point);
            ReportPosition(point3d);
        }
        public void ReportPosition(I3DCoordinate point)
        {
            CalculateCorrectedPointAndDirection(point, out var originPoint, out var direction);
            ReportPosition(originPoint, direction);
        }

        /// <summary>
        /// Builds the picking ray for a world point. In orthographic mode it starts at the point
        /// and runs along the camera direction; in perspective mode it starts at the camera and
        /// runs through the point as a unit vector.
        /// </summary>
        public void CalculateCorrectedPointAndDirection(I3DCoordinate point, out Vector3d originPoint, out Vector3d direction)
        {
            if (IsOrthographic)
            {
                // In orthographic view the ray runs along the camera direction through the selected point.
                direction = Camera.GetCameraDirection();
                originPoint = point.AsVector3d();
            }
            else
            {
                // In perspective view the ray runs from the camera position through the selected point.
                direction = (point.AsVector3d() - Camera.CameraPosition).Normalised;
                originPoint = Camera.CameraPosition;
            }
        }
        private void SelectPoint(Vector3d point, Vector3d direction, bool maintainCurrentSelection)
        {
            List<I3DCoordinate> selectedPoints = new List<I3DCoordinate>();
            // Only visible layers are asked. The event is raised even when the combined list is
            // empty, so listeners also learn of a click that hit nothing.
            Layers.Where(x=>x.IsVisible).Iterate(vl => selectedPoints.AddRange(vl.UpdateSelectionFromPoint(point, direction, maintainCurrentSelection)));
            PointSelectionUpdated?.Invoke(this, new PointSelectionUpdatedEventArgs(selectedPoints));
        }

        private void ReportPosition(Vector3d point, Vector3d direction)
        {
            List<I3DCoordinate> selectedPoints = new List<I3DCoordinate>();
            // Adds one position per visible layer, where the ray meets that layer. Selections are
            // not changed.
            Layers.Where(x => x.IsVisible).Iterate(vl => selectedPoints.Add(new PointXYZ(vl.GetLineIntersectionPoint(point, direction))));
            PointSelectionUpdated?.Invoke(this, new PointSelectionUpdatedEventArgs(selectedPoints));
        }

        public I3DCoordinate Transformation2DTo3D(I2DCoordinate point2d)
        {
            // If no view is attached, the null-conditional skips the call, including the Camera
            // argument, so the world origin is returned instead of throwing.
            return m_view?.MouseToWorld(Camera, point2d) ?? new PointXYZ(0, 0, 0);
        }

        /// <summary>
        /// Picks the highlighted boundary whose nearest vertex is closest to the click, once the
        /// world position is flattened to Z = 0. It selects that vertex and records the layer, but
        /// only within the click tolerance. Returns false when nothing is highlighted or the click
        /// is too far away.
        /// </summary>
        public bool SelectVertexFromExtrudedPolygonLayers(I2DCoordinate screenPositionSelection) {
            // get all the boundaries that are currently highlighted so we can check their boundary points only
            var hilightedBoundaries = GetHighlightedBoundaryLayers().ToList();
            if(hilightedBoundaries is null || hilightedBoundaries.Count == 0)
            {
                return false;
            }
            var worldPosition = Transformation2DTo3D(screenPositionSelection);
            worldPosition = CoordinateFactory3D.createCartesian(worldPosition.X, worldPosition.Y, 0);

            // Get the extruded layer and point closest to our world position, return early if there is no valid selection
            var closestPointInExtrudedLayer = hilightedBoundaries
                                                .Select(boundary => (boundary, boundary.DistanceToClosestVertex(worldPosition)))
                                                .OrderBy(x => x.Item2)
                                                .First();
            if (!CheckAcceptableClickDistanceTolerance(closestPointInExtrudedLayer.Item2)) return false;

            closestPointInExtrudedLayer.boundary.SelectVertex(worldPosition);
            m_LayerWithSelectedVertex = closestPointInExtrudedLayer.boundary as IExtrudedPolygonLayer<IColourable3DPoint>;
            m_view.Paint();
            return true;
        }

        public void MoveSelectedVertexTo(I2DCoordinate screenPosition) {
            // Moves the recorded vertex to the unprojected click position without flattening Z. It
            // does nothing when no vertex is selected and does not repaint.
            var extrudedLayer = (IExtrudedPolygonLayer<IColourable3DPoint>?) m_LayerWithSelectedVertex;
            var worldPosition = Transformation2DTo3D(screenPosition);
            if (extrudedLayer == null) return;
            extrudedLayer.MoveSelectedVertexTo(worldPosition);
        }

        /// <summary>
        /// Deletion takes two clicks. The first selects a vertex, and a second click that selects
        /// the same vertex object in the same layer deletes it. Polygons with three or fewer points
        /// are refused. A click on another vertex just moves the selection, and a click that hits
        /// nothing returns early without repainting.
        /// </summary>
        public void SelectAndDeleteVertexFromExtrudedPolygonLayers(I2DCoordinate screenPositionSelection) {

            // Select our vertex if there's nothing selected, else if the same vertex is selected, delete it.
            // we have to track selection with both a reference AND the layer name because the IColorable3DPoint
            // contains no identifying information otherwise
            if(m_LayerWithSelectedVertex == null) {

                if (SelectVertexFromExtrudedPolygonLayers(screenPositionSelection)) {
                    VertexDeletionStatusChanged?.Invoke(this,UserInterfaceLibrary.Enumerations.VertexDeletionResult.VertexSelected);
                }
            }
            else {
                // So, rather brutally, we can just get the references to any currently selected vertex and its extruded
                // polygon layer and try to select another vertex. if the layer exists and the vertex is the same, we can delete
                // that vertex. Otherwise we simply highlight the new point.
                var previouslySelectedVertex = m_LayerWithSelectedVertex.SelectedVertex;
                var previousLayerName = m_LayerWithSelectedVertex.LayerName;
                if (!SelectVertexFromExtrudedPolygonLayers(screenPositionSelection)) { return; }
                if (m_LayerWithSelectedVertex.LayerName == previousLayerName
                    && (object)m_LayerWithSelectedVertex.SelectedVertex == previouslySelectedVertex) {
                        // A polygon needs at least three vertices. For example, one with 4 may
                        // drop to 3, but one with 3 is left as it is and NotEnoughVerticesLeft is
                        // reported.
                        if (m_LayerWithSelectedVertex.PointCount <= 3) {
                            VertexDeletionStatusChanged?.Invoke(this, UserInterfaceLibrary.Enumerations.VertexDeletionResult.NotEnoughVerticesLeft);
                        } else {
                            m_LayerWithSelectedVertex.DeleteSelectedVertex();
                            m_LayerWithSelectedVertex = null;
                            VertexDeletionStatusChanged?.Invoke(this, UserInterfaceLibrary.Enumerations.VertexDeletionResult.VertexDeleted);
                        }
                }
                else {
                    VertexDeletionStatusChanged?.Invoke(this, UserInterfaceLibrary.Enumerations.VertexDeletionResult.VertexSelected);                
                }
            }

            // Probably a better way of doing this, but if we now have a layer with a selected
            // vertex, we want to make sure that everything else is deselected.
            if (m_LayerWithSelectedVertex is not null) {
                // Clears any other highlighted boundary that still has a selected vertex, so only
                // one layer keeps a selection.
                var s = GetHighlightedBoundaryLayers().Where(x => x.HasSelectedVertex && (object)x != m_LayerWithSelectedVertex);
                foreach (var l in s) {l.ClearSelection();}
            }


            // Finally, update our viewer and repaint
            m_view?.Paint();
        }

        /// <summary>
        /// Finds the highlighted boundary edge nearest to the click in plan, using
        /// DistanceToClosestLine, which returns the edge and its distance. If that edge is within
        /// tolerance, a vertex is inserted on it and selected, and the layer is recorded for later
        /// moves.
        /// </summary>
        public void InsertVertexIntoExtrudedPolygonLayer(I2DCoordinate screenPositionSelection) {
            var layers = GetHighlightedBoundaryLayers().ToList();
            if (layers.Count == 0) return;
            var worldPosition = Transformation2DTo3D(screenPositionSelection);
           
            var closestPointInExtrudedLayer = layers.Select(x => (x, x.DistanceToClosestLine(CoordinateFactory.Create2DCartesian(worldPosition.X, worldPosition.Y))))
                                                    .OrderBy(x => x.Item2.Item2)
                                                    .First();
            if (!CheckAcceptableClickDistanceTolerance(closestPointInExtrudedLayer.Item2.Item2)) return;
            
            // Painting is suppressed while the vertex is inserted and selected, so the view
            // repaints once afterwards instead of per change.
            m_view.SuppressPaint = true;
            closestPointInExtrudedLayer.x.InsertVertexOnLine(closestPointInExtrudedLayer.Item2.Item1, CoordinateFactory.Create2DCartesian(worldPosition.X, worldPosition.Y));
            closestPointInExtrudedLayer.x.SelectVertex(worldPosition);
            m_LayerWithSelectedVertex = closestPointInExtrudedLayer.x as IExtrudedPolygonLayer<IColourable3DPoint>;
            m_view.SuppressPaint = false;
            m_view?.Paint();
        }

        public bool CheckAcceptableClickDistanceTolerance(double distanceToSelection) {
            var acceptableDistance = CalculateAcceptableClickDistanceTolerance(); 
            return distanceToSelection <= acceptableDistance;
        }

        /// <summary>
        /// Unprojects the screen's top-left and bottom-right corners and divides the world distance
        /// between them by s_VertexSelectionTolerance. For example, a diagonal of 55 world units
        /// allows clicks up to 0.5 units away. The allowance therefore grows as the user zooms out.
        /// </summary>
        private double CalculateAcceptableClickDistanceTolerance() {
            var origin = Transformation2DTo3D(CoordinateFactory2D.make2DCoordinate(0, 0));
            var width = Transformation2DTo3D(CoordinateFactory2D.make2DCoordinate(m_view.Width, m_view.Height));
            var distancePerPixel = (origin.AsVector3d() - width.AsVector3d()).Magnitude;
            return distancePerPixel / s_VertexSelectionTolerance;
        }

        /// <summary>
        /// Skips null entries, subscribes each layer to change events and inserts it at the front.
        /// Adding [A, B] to an empty list leaves [B, A]. Returns how many were added.
        /// </summary>
        private int TryAddLayers(IEnumerable<IPointViewLayer>? layers)
        {
            int added = 0;
            if (layers is not null)
            {
                layers.Iterate(l =>
                {
                    if (l is not null)
                    {
                        l.ViewLayerChanged += LayerViewLayerChanged;
                        m_Layers.Insert(0, l);
                        added++;
                    }
                });
            }
            return added;
        }
        /// <summary>
        /// Turns the input into a list first, then unsubscribes, disposes and removes each layer.
        /// RemoveAll drops every reference equal to it. Returns true if anything left m_Layers.
        /// </summary>
        private bool TryRemoveLayers(IEnumerable<IViewLayer>? layers)
        {
            int removed = 0;
            if (layers is not null)
            {
                layers.ToList().ForEach(l =>
                {
                    if (l is not null)
                    {
                        l.ViewLayerChanged -= LayerViewLayerChanged;
                        l.Dispose();
                    }
                    removed += m_Layers.RemoveAll(x => l == x);
                });
            }
            return removed != 0;
        }

        /// <summary>
        /// Shared handler for point and boundary layer changes: it recomputes centring, tells the
        /// view its content changed, and repaints. It is also called directly with nulls after
        /// batch edits.
        /// </summary>
        private void LayerViewLayerChanged(object? sender, EventArgs? e)
        {
            UpdateViewCentre();
            m_view?.NotifyViewUpdated();
            m_view?.Paint();
        }

        /// <summary>
        /// Resets to a zero centre and radius, then derives both from visible layers that have
        /// points. If there are none, it uses the last visible floor. If no floor is visible
        /// either, zero is kept.
        /// </summary>
        private void UpdateViewCentre()
        {
            m_CentralCoordinate = Vector3d.Zero;
            m_BoundingRadius = 0;
            var validLayers = Layers.Where(l => l.IsVisible && l.PointCount > 0).ToList();
            if (validLayers.Count > 0)
            {
                // The centre is an unweighted mean of the layer centres. For example, layers
                // centred at (0,0,0) and (10,0,0) give (5,0,0), whatever their point counts.
                m_CentralCoordinate = validLayers.Select(l => l.CentralCoordinate.AsVector3d())
                                                 .Aggregate((sum, next) => sum += next) / validLayers.Count;
                // The radius is the largest distance from that centre to the min or max corner of
                // any valid layer's extent.
                m_BoundingRadius = validLayers.Select(l => l.Extent)
                                              .SelectMany(e =>
                                              {
                                                  return new Vector3d[] { new Vector3d(e.MinX, e.MinY, e.MinZ),
                                                                          new Vector3d(e.MaxX, e.MaxY, e.MaxZ) };
                                              })
                                              .Max(p => (p - m_CentralCoordinate).Magnitude);
            }
            else if(Floors.Any(l => l.IsVisible))
            {
                // use the last floor.
                var floor = Floors.Last(l => l.IsVisible);
                m_CentralCoordinate = floor.CentralCoordinate.AsVector3d();
                // Radius is assumed to be the width/height of the point set which is equal to the scale.
                if (floor is Point3DViewerLayer<IColourable3DPoint> floorPointSet)
                {
                    m_BoundingRadius = floorPointSet.DistanceScale;
                    return;
                }
                m_BoundingRadius = floor.Extent.Radius;
            }
        }

        private void SelectionArea(I2DCoordinate topLeft, I2DCoordinate topRight, I2DCoordinate bottomLeft, I2DCoordinate bottomRight)
        {

            // Passes the live camera position as a coordinate, so the prism is built from where
            // the camera is now.
            var camera = CoordinateFactory3D.createCartesianFromVector(Camera.CameraPosition);
            var selection = CreatePlanarSelector(topLeft, topRight, bottomLeft, bottomRight, camera);
            // Every layer updates its selection, including hidden ones. No selection event is
            // raised on this path.
            Layers.Iterate(vl => vl.UpdateSelectionFromPlanarBounds(selection));
        }
       
        private bool IsBoundaryLayerHighlighted(IViewLayer layer)
        {
            if (layer is not IExtrudedPolygonLayer lyr) return false;
            return lyr.IsHighlighted;
        }

        /// <summary>
        /// A deferred query, so highlight state is read each time the result is enumerated.
        /// </summary>
        private IEnumerable<IExtrudedPolygonLayer> GetHighlightedBoundaryLayers() {
            return m_Boundaries
                .Where(x => IsBoundaryLayerHighlighted(x))
                .Cast<IExtrudedPolygonLayer>();
        }

        /// <summary>
        /// Each layer is unsubscribed before it is disposed, so disposal cannot trigger a
        /// recompute. Bindings are not notified here.
        /// </summary>
        private void DisposeAllLayers()
        {
            Layers.Iterate(lyr =>
            {
                lyr.ViewLayerChanged -= LayerViewLayerChanged;
                lyr.Dispose();
            });
            m_Layers.Clear();
        }

        /// <summary>
        /// Used to detect redundant dispose calls
        /// </summary>
        private bool disposedValue;

        /* Implement a method that takes a Boolean parameter. 
         * Disposing paramater should be set to true if and only if the method is invoked
         * from the Dispose method */
        protected virtual void Dispose(bool disposing)
        {
            // The flag makes repeated Dispose calls do nothing after the first.
            if (!disposedValue)
            {
                if (disposing) //Safe to dispose managed resources
                {
                    // UIBehaviour is null if no view was ever attached, so the null-conditional
                    // avoids a throw in that case.
                    UIBehaviour?.Dispose();
                    DisposeAllLayers();
                }
                disposedValue = true;
            }
        }

        /// <summary>
        /// IDisposable implementatation for Viewer3DViewModel 
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

    }
}
