using System;
using System.Drawing;
using System.Diagnostics;
using System.Linq;
using UserInterfaceLibrary.Graphics;
using UserInterfaceLibrary._3DViewer.Layers;
using MathsLib;
using PointsLib;

namespace UserInterfaceLibrary._3DViewer
{
    /// <summary>
    /// Encapsulates a 3D graphical viewport, using provided view model.
    /// </summary>
	public class Viewer3DViewer : IViewable<IPoint3DViewModel>
    {
        /// <summary>
        /// A factory type for creating <see cref="Viewer3DViewer"/> instances.
        /// </summary>
        public class Factory : IViewerFactory
        {
            /// <summary>
            /// Set the camera.
            /// </summary>
            /// <param name="camera">The camera to use, or default if null.</param>
            /// <returns>The factory instance.</returns>
            public Factory WithCamera(ICamera camera)
            {
                m_camera = camera;
                return this;
            }

            public IViewable Create(object model,IGraphics graphics)
            {
                if (model is Viewer3DViewModel viewModel)
                    return new Viewer3DViewer(viewModel, graphics, m_camera ?? GenericCamera.Factory.CreateCamera(null, null));

                return null;
            }

            /// <summary>
            /// Camera set by WithCamera; when null, each viewer gets its own default camera.
            /// </summary>
            private ICamera m_camera = null;
        }

        #region Private Member Variables
        /// <summary>
        /// Point budgets for the skip factor: for example, 12,000,000 points against 5,000,000
        /// rounds to a skip factor of 2.
        /// </summary>
        private const int s_DefaultMaxStaticViewerPoints = 5000000;
        private const int s_DefaultMaxSubsampledViewerPoints = 200000;

        private readonly IGraphics m_graphics;
        private readonly Vector3d s_DefaultZoomDirection = Vector3d.Xhat;

        /// <summary>
        /// Zoom requests are stored here and applied during the next paint, when the bounding
        /// radius is known.
        /// </summary>
        private bool m_ZoomToExtentOnNextPaint = false;
        private double m_ZoomToExtentScale = 0.0;
        private Vector3d m_ZoomCameraDirection = null;
        private bool m_RefreshLocalBuffers = true;
        private IVertexArrayObject m_OriginVAO = null;
        private IVertexArrayObject m_TargetVAO = null;

        #endregion

        #region Internal Constructor
        internal Viewer3DViewer(IPoint3DViewModel viewModel, IGraphics graphics,ICamera camera)
        {
            Model = viewModel ?? throw new ArgumentNullException(nameof(viewModel));
            m_graphics = graphics ?? throw new ArgumentNullException(nameof(graphics));
            Camera = camera ?? throw new ArgumentNullException(nameof(camera));

            // Registers this viewer with the view model so it can call back, for example to zoom
            // or repaint.
            if (viewModel is Viewer3DViewModel model)
                model.SetViewable(this);

            UIHandlers = new _3DViewer.UIBehaviours.UIHandlerAdapter(viewModel.UIBehaviour);
        }
        #endregion

        #region IViewable Members
        /// <summary>
        /// Raised when the view has been updated.
        /// </summary>
        public event EventHandler ViewUpdated;
        /// <summary>
        /// Fires the ViewUpdated event.
        /// </summary>
        public void NotifyViewUpdated() => ViewUpdated?.Invoke(this, EventArgs.Empty);
        #endregion

        #region IViewPort Members
        /// <summary>
        /// Current width of the viewer
        /// </summary>
        public int Width => m_graphics.Width;
        /// <summary>
        /// Current height of the viewer
        /// </summary>
        public int Height => m_graphics.Height;

        #endregion

        #region Implementation of IViewable<IPoint3DViewModel>

        /// <summary>
        /// The view model used.
        /// </summary>
        public IPoint3DViewModel Model { get; private set; }
        /// <summary>
        /// Get the behaviour handlers pertaining to the underlying control.
        /// </summary>
        public IControlUIHandlers UIHandlers { get; }
        /// <summary>
        /// Gets the camera.
        /// </summary>
        public ICamera Camera { get; private set; }
        /// <summary>
        /// When true, the paint method does nothing.
        /// </summary>
        public bool SuppressPaint { get; set; }
        /// <summary>
        /// Causes the viewer to zoom to the specified scale of the point data's bounding volume
        /// on the next paint.
        /// </summary>
        /// <param name="scale">The scale factor; between 0 and 1 (inclusive) results in
        /// the full extent to be visible. Anything beyond this results in a larger observable
        /// area, using the extent as a starting point.</param>
        public void ZoomToExtent(double scale = 1.0)
        {
            m_ZoomToExtentOnNextPaint = true;
            m_ZoomToExtentScale = scale;
            m_ZoomCameraDirection = s_DefaultZoomDirection;
        }

        /// <summary>
        /// Causes the viewer to zoom to the specified scale of the point data's bounding volume
        /// on the next paint (along the given direction vector).
        /// </summary>
        /// <param name="cameraDirection">The direction along which to move 
        /// the camera.</param>
        /// <param name="scale">The scale factor; between 0 and 1 (inclusive) results in
        /// the full extent to be visible. Anything beyond this results in a larger observable
        /// area, using the extent as a starting point.</param>
        public void ZoomToExtent(Vector3d cameraDirection, double scale = 1.0)
        {
            m_ZoomToExtentOnNextPaint = true;
            m_ZoomToExtentScale = scale;
            m_ZoomCameraDirection = cameraDirection;
        }
        /// <summary>
        /// Request the viewer to refresh layers as necessary, and plot all the data
        /// for rendering.
        /// </summary>
        /// <param name="reduceData">When true, reduces the plotted points (data providers
        /// usually impose absolute limits on the number of points rendered at any one
        /// time).</param>
        public void Paint(bool reduceData)
        {
            if (SuppressPaint)
            {
                return;
            }
            try
            {

                // With no data the bounding radius is 0, so the zoom request stays pending until
                // there is data to frame.
                if (Model.BoundingRadius > 0 && m_ZoomToExtentOnNextPaint)
                {
                    // The radius is multiplied by the scale, so a scale of 2 frames twice the data
                    // radius.
                    Camera.MoveToExtent(Model.BoundingRadius * m_ZoomToExtentScale, Model.CentralCoordinate, m_ZoomCameraDirection);
                    m_ZoomToExtentOnNextPaint = false;
                    m_ZoomToExtentScale = 0.0;
                    m_ZoomCameraDirection = null;
                }

                Plot(reduceData);
                if (m_RefreshLocalBuffers)
                {
                    m_RefreshLocalBuffers = false;
                }
                m_graphics.Render(Camera);
            }
            catch (InvalidOperationException)
            {
                //Suppress errors when report is able to be viewed, but with no data being present

            }
        }
        /// <summary>
        /// Request a screenshot.
        /// </summary>
        /// <returns>The bitmap that was rendered.</returns>
        public Bitmap TakeScreenShot()
        {
            try
            {
                // Clears the cached buffers before the full-detail plot so the capture is rebuilt
                // from scratch; any failure returns null.
                DisposeBuffers();
                Plot(false);
                return m_graphics.TakeScreenShot();
            }
            catch
            {
                return null;
            }
        }

        private void Plot(bool reduceData)
        {
            // Reduction is always turned off here, so the static budget of 5,000,000 always
            // applies whatever the caller passes.
            reduceData = false;
            // Rounds to the nearest integer: below 2,500,000 points the factor is 0, and up to
            // 7,500,000 points it is 1.
            var skipFactor = (int)Math.Round(Model.TotalPointCount / (double)(reduceData ? s_DefaultMaxSubsampledViewerPoints : s_DefaultMaxStaticViewerPoints), MidpointRounding.AwayFromZero);

            //Standard point layers
            Model.Layers
                .Where(vl => vl.IsVisible)
                .Iterate(vl =>
                {
                    vl.SkipFactor = skipFactor;
                    // Selected points can have their own size, separate from unselected points.
                    vl.UpdatePointSize(m_graphics.ScreenWidth, Model.PointSize, Model.SelectedPointSize);
                    vl.Paint(m_graphics);
                });

            var extent = Model.VisibleExtent;
            var minXY = CoordinateFactory.Create2DCartesian(extent.MinX, extent.MinY);
            var maxXY = CoordinateFactory.Create2DCartesian(extent.MaxX, extent.MaxY);

            //Drawing boundary
            if (Model.CurrentBoundaryPoints?.Any() ?? false)
            {
                IBoundingBoxViewLayer sceneBoundary = null;
                // Fewer than three points cannot form an area, so they are drawn as a polyline;
                // three or more become an extruded polygon.
                if (Model.CurrentBoundaryPoints.Count < 3)
                {
					sceneBoundary = ViewLayerFactory.CreateViewLayerForPolyLine<PointsLib.Rendering.IColourable3DPoint>("", Model.CurrentBoundaryPoints);
				}
                else
                {
					sceneBoundary = ViewLayerFactory.CreateViewLayerForExtrudedPolygon<PointsLib.Rendering.IColourable3DPoint>("", Model.CurrentBoundaryPoints);
				}
				// The current boundary is extruded between the model's bounding-box Z limits,
				// while the other boundary layers use the visible extent's Z.
				sceneBoundary.MaxZ = Model.BoundingBoxMaxZ;
				sceneBoundary.MinZ = Model.BoundingBoxMinZ;
				sceneBoundary.SetColourisation(true, Model.CurrentBoundaryColour);
				sceneBoundary?.Paint(m_graphics);
			}


            //Other boundary layers
            Model.Boundaries
                .Where(vl => vl.IsVisible)
                .Iterate(vl =>
                {
                    vl.MaxZ = extent.MaxZ;
                    vl.MinZ = extent.MinZ;
                    vl.UpdatePointSize(m_graphics.ScreenWidth, Model.PointSize);
                    vl.Paint(m_graphics);
                });
            //Floor layer(s)
            Model.Floors
                .Where(vl => vl.IsVisible)
                .Iterate(vl =>
                {
                    vl.UpdatePointSize(m_graphics.ScreenWidth, Model.PointSize);
                    // Plane layers are stretched across the visible XY extent; point floor layers
                    // share the main skip factor. Floor layers of any other type are not painted.
                    if (vl is Plane3DViewerLayer<PointsLib.Rendering.IColourable3DPoint>)
                    {
                        ((IPlanarViewLayer)vl).TopLeft = minXY;
                        ((IPlanarViewLayer)vl).BottomRight = maxXY;
                        vl.Paint(m_graphics);
                    }
                    else if (vl is Point3DViewerLayer<PointsLib.Monitoring.IMonitorable> l)
                    {
                        l.SkipFactor = skipFactor;
                        vl.Paint(m_graphics);
                    }
                });

            // 2D overlays such as the selection polygon are painted last, so they sit above the 3D
            // layers.
            Model.UIBehaviour.PaintAll2D(m_graphics);
        }

        /// <summary>
        /// Debug-only helper. Its calls are removed from non-DEBUG builds, and the previous buffer
        /// is released before a new one is pushed.
        /// </summary>
        [Conditional("DEBUG")]
        private void DrawOrigin()
        {
            if (m_OriginVAO != null)
            {
                m_OriginVAO.MarkForDisposal = true;
                m_OriginVAO = null;
            }

            // Axis markers 0.2 units long: red along X, blue along Y and green along Z.
            var lines = new[]
            {
                new PointDataContainer(0,0,0,1,0,0,1),
                new PointDataContainer(0.2f,0,0,1,0,0,1),
                new PointDataContainer(0,0,0,0,0,1,1),
                new PointDataContainer(0,0.2f,0,0,0,1,1),
                new PointDataContainer(0,0,0,0,1,0,1),
                new PointDataContainer(0,0,0.2f,0,1,0,1),
            };
            var pCube = m_graphics.PushLines(lines);
            pCube.LineWidth = 2.5f;
            m_OriginVAO = pCube;
        }

        [Conditional("DEBUG")]
        private void DrawViewCentre()
        {
            var tgt = Camera.Target;
            var tgtX = (float)tgt.X;
            var tgtY = (float)tgt.Y;
            var tgtZ = (float)tgt.Z;

            if (m_TargetVAO != null)
            {
                m_TargetVAO.MarkForDisposal = true;
                m_TargetVAO = null;
            }

            // A red cross with 0.2-unit arms centred on the camera target.
            var lines = new[]
            {
                new PointDataContainer(tgtX + 0.2f,tgtY,tgtZ,1,0,0,1),
                new PointDataContainer(tgtX - 0.2f,tgtY,tgtZ,1,0,0,1),
                new PointDataContainer(tgtX,tgtY+ 0.2f,tgtZ,1,0,0,1),
                new PointDataContainer(tgtX,tgtY - 0.2f,tgtZ,1,0,0,1),
                new PointDataContainer(tgtX,tgtY,tgtZ+ 0.2f,1,0,0,1),
                new PointDataContainer(tgtX,tgtY,tgtZ - 0.2f,1,0,0,1),
            };
            var pCube = m_graphics.PushLines(lines);
            pCube.LineWidth = 2.5f;
            m_TargetVAO = pCube;
        }
        /// <summary>
        /// Release any vertex buffers currently held, primarily used to force a reload of any
        /// preloaded renderable items.
        /// </summary>
        private void DisposeBuffers()
        {
            // Buffers are only marked for disposal, so the graphics layer releases them; the flag
            // makes the next paint rebuild local buffers.
            if (m_OriginVAO != null)
            {
                m_OriginVAO.MarkForDisposal = true;
                m_OriginVAO = null;
            }
            if (m_TargetVAO != null)
            {
                m_TargetVAO.MarkForDisposal = true;
                m_TargetVAO = null;
            }
            m_RefreshLocalBuffers = true;
        }
        #endregion

        #region Implementation of IDisposable
        private bool isDisposed = false;
        /// <summary>
        /// Basic dispose implementation.
        /// </summary>
        /// <param name="disposing">True if being called by Dispose() and not the finalizer.</param>
        protected virtual void Dispose(bool disposing)
        {
            if (!isDisposed)
            {
                // The model and camera are disposed only on an explicit Dispose, while buffers are
                // released on both paths.
                if (disposing)
                {
                    Model.Dispose();
                    Camera.Dispose();
                }

                DisposeBuffers();
                // Model and Camera are null afterwards, so any later paint will throw.
                Model = null;
                Camera = null;

                isDisposed = true;
            }
        }

        /// <summary>
        /// Releases any resources associated with this type.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        #endregion
    }
}
