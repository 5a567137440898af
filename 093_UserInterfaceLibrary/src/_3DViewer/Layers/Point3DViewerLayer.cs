/*
 * Renders a layer of colourable 3D points as two GPU point buffers: one for unselected points in
 * their own colours, and one for selected points in a single selection colour. Selection methods
 * split the provider's point source into selected and unselected sets. They keep the unselected
 * list in m_AllPoints and hand the selected set to the provider. When the provider reports a
 * SelectedPoints change, the cached selection is refreshed, and m_AllPoints too when needed.
 * Colour, selection and skip-factor changes only set m_RefreshBuffers, and Paint rebuilds the
 * buffers lazily from that flag.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PointsLib.Monitoring;
using PointsLib.Rendering;
using UserInterfaceLibrary.Graphics;
using PointsLib;
using PointsLib.Extensions;
using MathsLib;
using System.ComponentModel;
using System.Drawing;
using Styles = UserInterfaceLibrary.Styles.StyleComponent;
using UserInterfaceLibrary.Extensions;

namespace UserInterfaceLibrary._3DViewer.Layers
{
    public class Point3DViewerLayer<T> : BasicPointViewLayer<T>, IPointViewLayer<T> where T : IColourable3DPoint
    {
        /// <summary>
        /// Selections with fewer than this many points are drawn in full, ignoring the skip factor.
        /// For example, with a skip factor of 4, a 50-point selection draws all 50 points, while a
        /// 400-point selection draws indices 0, 4, 8 and so on, giving 100 points.
        /// </summary>
        private const int s_MinSelectionPoints = 100;
        /// <summary>
        /// Points drawn in their own colours, i.e. the source minus the current selection. Several
        /// methods treat it as stale when its count differs from the source count minus the
        /// selected count, and then rebuild it from the source.
        /// </summary>
        private List<T> m_AllPoints;
        private bool m_PointsUpdated = true;
        /// <summary>
        /// Paint draws every nth point by position; values below 1 are clamped to 1 there, so 0 or
        /// a negative value draws everything.
        /// </summary>
        private int m_SkipFactor = 1;
        private Color m_SelectionColour = Styles.StyleComponent.DefaultSelectedPointsColor;
        /// <summary>
        /// Local copy of the provider's selection, taken in OnPointProviderPropertyChanged and used
        /// by Paint.
        /// </summary>
        private I3DPointSet<T> m_SelectedPoints;
        /// <summary>
        /// Buffers returned by context.PushPoints. They stay null when there is nothing to draw, or
        /// after DisposeBuffers.
        /// </summary>
        private IPointsVAO m_SelectedPointsVAO;
        private IPointsVAO m_UnselectedPointsVAO;

        /// <summary>
        /// A change only flags the buffers for rebuild, without raising a layer-changed
        /// notification, so it shows at the next Paint that happens for other reasons.
        /// </summary>
        public int SkipFactor
        {
            get { return m_SkipFactor; }
            set
            {
                if (m_SkipFactor != value)
                {
                    m_SkipFactor = value;
                    m_RefreshBuffers = true;
                }
            }   
        }

        /// <summary>
        /// Counts the whole source, selected points included, not just what is drawn after
        /// skipping.
        /// </summary>
        public override long PointCount => PointProvider.PointSource.Count;

        /// <summary>
        /// Without an explicit behaviour, the layer uses ClearSelectionOnUpdate. The provider is
        /// attached before UpdatePointSource flags the first buffer build.
        /// </summary>
        public Point3DViewerLayer(string layerName, I3DViewerPointProvider<T> pointProvider, ILayerUpdateBehaviour? updateBehaviour = null) 
            : base(layerName, updateBehaviour ?? new ClearSelectionOnUpdate())
        {
            SetProvider(pointProvider);
            UpdatePointSource();
        }

        /// <summary>
        /// The old provider is disposed before the new one is attached, and the buffers are then
        /// flagged for rebuild and a change is notified.
        /// </summary>
        public void UpdatePointProvider(I3DViewerPointProvider<T> pointProvider)
        {
            DisposePointProvider();
            SetProvider(pointProvider);
            UpdatePointSource();
        }

        /// <summary>
        /// Does nothing unless m_RefreshBuffers is set. Otherwise it rebuilds both vertex buffers
        /// from m_AllPoints and the cached selection, replacing the previous ones.
        /// </summary>
        public override void Paint(IGraphics context)
        {
            if (context == null) throw new ArgumentNullException(nameof(context));

            // Only update when we need to
            if (m_RefreshBuffers == true)
            {
                var skipFactor = Math.Max(1, m_SkipFactor);

                var unselectedPoints = EnumeratePoints(m_AllPoints, skipFactor);
                var selectedPoints = EnumeratePoints(m_SelectedPoints, m_SelectionColour, skipFactor);

                // DisposeBuffers marks the old buffers for disposal and nulls them, and
                // CleanUpBuffers is then asked to release them on the context before new ones are
                // pushed.
                DisposeBuffers();
                context.CleanUpBuffers();

                // An empty array pushes nothing, so that buffer stays null and the null checks in
                // UpdatePointSize and VisibilityChanged skip it.
                if (unselectedPoints.Length > 0)
                {
                    m_UnselectedPointsVAO = context.PushPoints(unselectedPoints);
                    m_UnselectedPointsVAO.PointSize = PointSize;
                }

                if (selectedPoints.Length > 0)
                {
                    m_SelectedPointsVAO = context.PushPoints(selectedPoints);
                    m_SelectedPointsVAO.PointSize = SelectedPointSize;
                }

                // This must come after DisposeBuffers, which sets the flag to true again; cleared
                // earlier, the buffers would be rebuilt on every Paint.
                m_RefreshBuffers = false;
            }
        }

        /// <summary>
        /// After the base class updates PointSize and SelectedPointSize, the new sizes are copied
        /// onto any existing buffers, so no rebuild is needed.
        /// </summary>
        public override void UpdatePointSize(int screenWidth, float pointSize, float selectedPointSize)
        {
            base.UpdatePointSize(screenWidth, pointSize, selectedPointSize);

            if (m_SelectedPointsVAO != null)
            {
                m_SelectedPointsVAO.PointSize = SelectedPointSize;
            }

            if (m_UnselectedPointsVAO != null)
            {
                m_UnselectedPointsVAO.PointSize = PointSize;
            }
        }

        /// <summary>
        /// NaN bounds fall back to the layer extent's Z range. Points in the source are recoloured,
        /// and UpdatePointSource(true) flags a rebuild without raising a change notification.
        /// </summary>
        public override void SetColourisation(bool isColourised, Color defaultColor, float minZ = float.NaN, float maxZ = float.NaN)
        {
            if (isColourised)
            {
                if (float.IsNaN(minZ)) minZ = Extent.MinZ;
                if (float.IsNaN(maxZ)) maxZ = Extent.MaxZ;

                PointProvider.PointSource.ColourPointsByElevation(minZ, maxZ, defaultColor);
            }
            else 
            { 
                PointProvider.PointSource.ColourPointsWhite(); 
            }

            UpdatePointSource(true);
        }

        /// <summary>
        /// Recolours the source by intensity, between the given minimum and maximum values and
        /// colours, then flags a rebuild without notifying.
        /// </summary>
        public override void ColourByIntensity(ushort minimum, ushort maximum, Color minimumColour, Color maximumColour)
        {
            PointProvider.PointSource.ColourPointsByIntensity(minimum, maximum, minimumColour, maximumColour);
            UpdatePointSource(true);
        }

        /// <summary>
        /// Same as ColourByIntensity, but uses the provider's log-intensity colouring.
        /// </summary>
        public override void ColourByLogIntensity(ushort minimum, ushort maximum, Color minimumColour, Color maximumColour)
        {
            PointProvider.PointSource.ColourPointsByLogIntensity(minimum, maximum, minimumColour, maximumColour);
            UpdatePointSource(true);
        }

        /// <summary>
        /// Only the colour used when building the selected buffer changes; the points themselves
        /// are not recoloured.
        /// </summary>
        public override void SetSelectedPointsColour(byte alpha, byte red, byte green, byte blue)
        {
            m_SelectionColour = Color.FromArgb(alpha, red, green, blue);
            UpdatePointSource(true);
        }

        /// <summary>
        /// Acts only when a selection exists, so clearing an empty selection neither rebuilds the
        /// buffers nor raises a notification.
        /// </summary>
        public override void ClearSelectedPoints()
        {
            if (PointProvider.SelectedPoints != null && PointProvider.SelectedPoints.Count > 0)
            {
                PointProvider.ClearSelection();
                UpdatePointSource();
            }
        }

        /// <summary>
        /// Partitions the source in parallel by selector.IsSelected. GroupBy yields at most a true
        /// group and a false group, and a missing group becomes empty. The plane selector is
        /// recorded and the polygon selector cleared, so only one selector is held at a time.
        /// </summary>
        public override void UpdateSelectionFromPlanarBounds(PlanarSelector selector)
        {
            if (!IsSelectionEnabled) return;

            var grouped = PointProvider.PointSource.AsParallel().GroupBy(pt => selector.IsSelected(pt));
            var selected = (grouped.Where(g => g.Key).FirstOrDefault() ?? Enumerable.Empty<T>());
            var unselected = (grouped.Where(g => !g.Key).FirstOrDefault() ?? Enumerable.Empty<T>());

            m_AllPoints = unselected.ToList();
            PointProvider.SelectedPoints = selected.AsI3DPointSet();
            PointProvider.PlaneSelector = selector;
            PointProvider.PolygonSelector = null;
            UpdatePointSource();
        }

        /// <summary>
        /// Returns false with a null list when selection is disabled. Otherwise the point is cast
        /// to T, so it must be of the layer's point type, and the resulting selection is returned.
        /// </summary>
        public override bool TryUpdateSelectionUsingSpecificPoint(I3DCoordinate point, bool maintainCurrentSelection, out List<I3DCoordinate> selectedPoints)
        {
            if (!IsSelectionEnabled)
            {
                selectedPoints = null;
                return false;
            }

            // Determine and update selection using the selected point
            selectedPoints = UpdateSelectionUsingSpecificPoint((T)point, maintainCurrentSelection);

            // Report success
            return true;
        }

        /// <summary>
        /// Picks the source point nearest to the line through point along direction, then applies
        /// it as a single-point selection. When selection is disabled, an empty list is returned
        /// and nothing changes.
        /// </summary>
        public override List<I3DCoordinate> UpdateSelectionFromPoint(Vector3d point, Vector3d direction, bool maintainCurrentSelection)
        {
            if (!IsSelectionEnabled) return new List<I3DCoordinate>();

            // Determine selection using the specific point in the selector
            var selectedPoint = GetLineIntersection(point, direction);

            // Return the resultant selection
            return UpdateSelectionUsingSpecificPoint(selectedPoint, maintainCurrentSelection);
        }

        /// <summary>
        /// Returns the provider's selection after the update. When selection is disabled, the
        /// update is a no-op, so this returns the existing selection.
        /// </summary>
        public override List<I3DCoordinate> UpdateSelectionFromPolygonalSelectorWithReturn(PolygonalSelector selector)
        {
            UpdateSelectionFromPolygonalSelector(selector);
            return PointProvider.SelectedPoints.Cast<I3DCoordinate>().ToList();
        }

        /// <summary>
        /// The selector is copied before use. When it yields no polygon, every point becomes
        /// unselected and the selection is emptied. The polygon selector is recorded and the plane
        /// selector cleared.
        /// </summary>
        public override void UpdateSelectionFromPolygonalSelector(PolygonalSelector selector)
        {
            if (!IsSelectionEnabled) return;

            // Make sure we're using a 2D or 3D polygon as selected
            selector = new PolygonalSelector(selector);

            IEnumerable<T> selected = Enumerable.Empty<T>();
            IEnumerable<T> unselected = Enumerable.Empty<T>();

            if (!selector.GetPolygon(out var polygon))
            {
                // No selection vertices found, so nothing is selected
                unselected = PointProvider.PointSource;
            }
            else
            { 
                // Divide the points up into those that are included and those that are not
                var grouped = PointProvider.PointSource.AsParallel().GroupBy(pt => polygon.Contains(pt));
                selected = (grouped.Where(g => g.Key).FirstOrDefault() ?? Enumerable.Empty<T>());
                unselected = (grouped.Where(g => !g.Key).FirstOrDefault() ?? Enumerable.Empty<T>());
            }

            m_AllPoints = unselected.ToList();
            PointProvider.SelectedPoints = selected.AsI3DPointSet();
            PointProvider.PolygonSelector = selector;
            PointProvider.PlaneSelector = null;
            UpdatePointSource();
        }

        /// <summary>
        /// Computes the points inside the polygon without changing the selection or m_AllPoints. It
        /// returns null when selection is disabled, and an empty list when the selector yields no
        /// polygon.
        /// </summary>
        public override List<I3DCoordinate>? GetSelectionFromPolygonSelector(PolygonalSelector selector)
        {
            if (!IsSelectionEnabled) return null;

            // Make sure we're using a 2D or 3D polygon as selected
            selector = new PolygonalSelector(selector);

            IEnumerable<T> selected = Enumerable.Empty<T>();

            if (selector.GetPolygon(out var polygon))
            {
                selected = PointProvider.PointSource.AsParallel().Where(pt => polygon.Contains(pt)) ?? Enumerable.Empty<T>();
            }

            return selected.Cast<I3DCoordinate>().ToList();
        }

        /// <summary>
        /// Bounds are inclusive, and topLeft must hold the minimum X and Y. For example, with (0,0)
        /// and (10,5), the point (10,5) is selected. Unlike the polygonal methods,
        /// IsSelectionEnabled and the polygon selector are not checked or touched here.
        /// </summary>
        public override void UpdateSelectionFromXYBounds(I2DCoordinate topLeft, I2DCoordinate bottomRight)
        {
            PointProvider.SelectedPoints = PointProvider.PointSource.AsParallel().Where(point => point.X >= topLeft.X && point.X <= bottomRight.X &&
                                                                                                 point.Y >= topLeft.Y && point.Y <= bottomRight.Y).AsI3DPointSet();
            PointProvider.PlaneSelector = null;
            UpdatePointSource();
        }

        /// <summary>
        /// Selects the single source point nearest in XY to selectedPoint, within 0.5 units. For
        /// example, candidates at distances 0.3 and 0.45 give the 0.3 point. When nothing is within
        /// 0.5, the selection stays empty after the clear below.
        /// </summary>
        public override void SingleSelectionFromXY(I2DCoordinate selectedPoint)
        {
            var maxDistance = 0.5;

            // Clear the current selection
            PointProvider.SelectedPoints = Enumerable.Empty<T>().AsI3DPointSet();

            // Find the points that are closest
            T closestPoint = default(T);
            var closestPoints = new List<Tuple<T, double>>();
            closestPoints = PointProvider.PointSource.AsParallel().Select((point) =>
            {
                var distance = DistanceToPoint(CoordinateFactory.Create2DCartesian(point.X, point.Y), selectedPoint);

                // Points beyond maxDistance map to null and are filtered out by the following
                // Where.
                return distance <= maxDistance ? new Tuple<T, double>(point, distance) : null;
            }).Where(x => x != null).ToList();

            if (closestPoints.Count > 0)
            {
                closestPoint = closestPoints.OrderBy(x => x.Item2).FirstOrDefault().Item1;

                if (closestPoint != null)
                {
                    // Set the selected point
                    PointProvider.SelectedPoints = new List<T>() { closestPoint }.AsI3DPointSet(); ;
                }
            }

            PointProvider.PlaneSelector = null;
            UpdatePointSource();
        }

        /// <summary>
        /// Each point is first tested against the vertices' bounding box, with strict edges, and
        /// only then against the even-odd polygon test. The cheap test rejects most points before
        /// the edge loop runs.
        /// </summary>
        public override void PolygonSelectionFromXYPoints(IEnumerable<I2DCoordinate> vertices)
        {
            var extent = Extent2D.From(vertices);
            var topLeft = CoordinateFactory.Create2DCartesian(extent.MinX, extent.MinY);
            var bottomRight = CoordinateFactory.Create2DCartesian(extent.MaxX, extent.MaxY);

            PointProvider.SelectedPoints = PointProvider.PointSource.AsParallel().Where(point => PointInBoundingBox(point, topLeft, bottomRight) &&
                                                                                                 PointWithinPolygon(point, vertices)).AsI3DPointSet();

            PointProvider.PlaneSelector = null;
            UpdatePointSource();
        }

        public override Vector3d GetLineIntersectionPoint(Vector3d point, Vector3d direction)
        {
            return GetLineIntersection(point, direction).AsVector3d();
        }

        /// <summary>
        /// Handles four cases. A null point clears a non-empty selection. With
        /// maintainCurrentSelection, a point not yet selected is appended and a point already
        /// selected is left alone. Otherwise, the point replaces the selection unless it is already
        /// the sole selected point. Example: source 10, selected 3, m_AllPoints 7; clicking a new
        /// point without maintain adds the 3 back (10), removes the clicked one (9) and selects
        /// just it.
        /// </summary>
        private List<I3DCoordinate> UpdateSelectionUsingSpecificPoint(T selected, bool maintainCurrentSelection)
        {
            IEnumerable<T> selection = null;

            // Determine new selection in accordance with the maintainCurrentSelection flag
            if (selected != null)
            {
                var contains = PointProvider.SelectedPoints.Contains(selected);

                if (maintainCurrentSelection)
                {
                    if (!contains)
                    {
                        selection = PointProvider.SelectedPoints.Concat(new T[] { selected });

                        // A count mismatch means m_AllPoints is stale, so it is rebuilt from the
                        // source minus the whole new selection. Otherwise only the added point is
                        // removed.
                        if (m_AllPoints.Count != PointProvider.PointSource.Count - PointProvider.SelectedPoints.Count)
                        {
                            m_AllPoints = PointProvider.PointSource.ToList();
                            foreach (var pt in selection) m_AllPoints.Remove(pt);
                        }
                        else m_AllPoints.Remove(selected);
                    }
                }
                else if (!contains || PointProvider.SelectedPoints.Count != 1)
                {
                    // Either rebuild a stale list, or return the previously selected points to it
                    // before removing the new one.
                    if (m_AllPoints.Count != PointProvider.PointSource.Count - PointProvider.SelectedPoints.Count)
                    {
                        m_AllPoints = PointProvider.PointSource.ToList();
                    }
                    else if (PointProvider.SelectedPoints.Count > 0)
                    {
                        m_AllPoints.AddRange(PointProvider.SelectedPoints);
                    }

                    m_AllPoints.Remove(selected);
                    selection = new T[] { selected };
                }
            }
            else
            {
                // Only deselect if we have a need to - save processing
                if (PointProvider.SelectedPoints.Count > 0)
                {
                    selection = Enumerable.Empty<T>();
                }
            }

            // Point picking always clears both region selectors, even when the selection itself is
            // unchanged.
            PointProvider.PlaneSelector = null;
            PointProvider.PolygonSelector = null;

            // Only update the selection if we have a reason to
            if (selection != null)
            {
                PointProvider.SelectedPoints = selection.AsI3DPointSet();
            }

            return PointProvider.SelectedPoints.Cast<I3DCoordinate>().ToList();
        }

        #region GetLineIntersection Functionality

        private void VectorSubtract(double aX, double aY, double aZ, double bX, double bY, double bZ, out double x, out double y, out double z)
        {
            x = aX - bX;
            y = aY - bY;
            z = aZ - bZ;
        }

        private double VectorDotProduct(double aX, double aY, double aZ, double bX, double bY, double bZ)
        {
            return (aX * bX + aY * bY + aZ * bZ);
        }

        /// <summary>
        /// Computes a − (a·b)b in place. This is a's part perpendicular to b only when b has length
        /// 1. For example, a=(1,1,0) and b=(1,0,0) give a·b=1, so a becomes (0,1,0).
        /// </summary>
        private void VectorProjectedPerpendicular(ref double aX, ref double aY, ref double aZ, double bX, double bY, double bZ)
        {
            var aDotB = VectorDotProduct(aX, aY, aZ, bX, bY, bZ);
            aX = aX - (aDotB * bX);
            aY = aY - (aDotB * bY);
            aZ = aZ - (aDotB * bZ);
        }

        /// <summary>
        /// A squared length is enough here, because comparing squared distances gives the same
        /// order as comparing distances.
        /// </summary>
        private double VectorSquareMagnitude(double x, double y, double z)
        {
            return (Math.Pow(x, 2) + Math.Pow(y, 2) + Math.Pow(z, 2));
        }

        /// <summary>
        /// For each source point, computes the squared perpendicular distance to the infinite line
        /// through point along direction, so points behind the origin also qualify. It keeps the
        /// minimum and returns default(T) for an empty source. With equal distances, whichever
        /// thread takes the lock first wins, because the comparison is strict.
        /// </summary>
        private T GetLineIntersection(Vector3d point, Vector3d direction)
        {
            var selectedPoint = default(T);
            var minMagnitude = double.MaxValue;
            // The minimum and its point are shared across parallel iterations, so both are read
            // and written only under this lock.
            var objectlock = new object();

            PointProvider.PointSource.AsParallel().ForAll((pt) =>
            {
                // Determine the vector between the selection point and the viewpoint
                VectorSubtract(point.X, point.Y, point.Z, pt.X, pt.Y, pt.Z, out double vX, out double vY, out double vZ);

                // Project onto the cursor vector to find the vector from the view point perpendicular to the cursor direction
                VectorProjectedPerpendicular(ref vX, ref vY, ref vZ, direction.X, direction.Y, direction.Z);

                // Calculate the magnitude of the resultant perpendicular vector
                var magnitude = VectorSquareMagnitude(vX, vY, vZ);

                // Ensure we have a thread-safe implementation
                lock (objectlock)
                {
                    // Check if we need to update (parallelization)
                    if (magnitude < minMagnitude)
                    {
                        minMagnitude = magnitude;
                        selectedPoint = pt;
                    }
                }
            });

            return selectedPoint;
        }

        #endregion

        #region Selection Determination

        /// <summary>
        /// Edges are exclusive, and topLeft must hold the minimum X and Y. For example, with (0,0)
        /// and (10,5), the point (10,2) is rejected.
        /// </summary>
        private static bool PointInBoundingBox(T point, I2DCoordinate topLeft, I2DCoordinate bottomRight)
        {
            if (point.X <= topLeft.X || point.X >= bottomRight.X || point.Y <= topLeft.Y || point.Y >= bottomRight.Y)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Even-odd ray casting. j trails i and starts at the last vertex, so the first edge tested
        /// is the closing one. Each edge that spans point.Y and crosses to the right of the point
        /// toggles the result. For the square (0,0),(2,0),(2,2),(0,2) and the point (1,1), only
        /// edge (2,0)-(2,2) crosses at x=2&gt;1, giving true. A horizontal edge fails the first
        /// test, so its division is never evaluated.
        /// </summary>
        private static bool PointWithinPolygon(T point, IEnumerable<I2DCoordinate> vertices)
        {
            bool contains = false;

            var verticesArray = vertices.ToArray();
            int i, j = 0;

            for (i = 0, j = vertices.Count() - 1; i < vertices.Count(); j = i++)
            {
                if (((verticesArray[i].Y > point.Y) != (verticesArray[j].Y > point.Y)) &&
                    (point.X < ((verticesArray[j].X - verticesArray[i].X) * (point.Y - verticesArray[i].Y) / (verticesArray[j].Y - verticesArray[i].Y) + verticesArray[i].X)))
                {
                    contains = !contains;
                }
            }

            return contains;
        }

        private static double DistanceToPoint(I2DCoordinate point1, I2DCoordinate point2)
        {
            var dx = point2.X - point1.X;
            var dy = point2.Y - point1.Y;

            return Math.Sqrt(Math.Pow(dx, 2) + Math.Pow(dy, 2));
        }


        #endregion

        /// <summary>
        /// Sets both flags so the next Paint rebuilds the buffers. suppressUpdate skips
        /// NotifyViewLayerChanged, which the colour methods use.
        /// </summary>
        private void UpdatePointSource(bool suppressUpdate = false)
        {
            m_PointsUpdated = true;
            m_RefreshBuffers = true;

            if (!suppressUpdate) NotifyViewLayerChanged();
        }

        /// <summary>
        /// Indexes are assigned before AsParallel, so decimation is by original position. Fully
        /// transparent points are dropped without being replaced. For example, with a skip factor
        /// of 3, indices 0, 3 and 6 are kept. Without AsOrdered, the output order may differ from
        /// the input order.
        /// </summary>
        private PointDataContainer[] EnumeratePoints(IEnumerable<T> points, int skipFactor)
        {
            return points.Select((pt, i) => (pt, i)).AsParallel().Where(pt => pt.pt.Alpha > 0 && (pt.i % skipFactor == 0)).Select(pt => pt.pt.ToPointDataContainer()).ToArray();
        }

        /// <summary>
        /// Like the other overload, but every point takes the given colour, and selections under
        /// s_MinSelectionPoints ignore the skip factor.
        /// </summary>
        private PointDataContainer[] EnumeratePoints(I3DPointSet<T> points, Color colour, int skipFactor)
        {
            return points.Select((pt, i) => (pt, i)).AsParallel().Where(pt => pt.pt.Alpha > 0 && ((points.Count < s_MinSelectionPoints) || (pt.i % skipFactor == 0))).Select(pt => pt.pt.ToPointDataContainer(colour)).ToArray();
        }

        /// <summary>
        /// Applies the visibility only to buffers that currently exist.
        /// </summary>
        protected override void VisibilityChanged()
        {
            if (m_SelectedPointsVAO != null) m_SelectedPointsVAO.IsVisible = IsVisible;
            if (m_UnselectedPointsVAO != null) m_UnselectedPointsVAO.IsVisible = IsVisible;
        }

        /// <summary>
        /// A new PointSource resets m_AllPoints to the whole source. A SelectedPoints change caches
        /// the selection. When that selection is empty and m_AllPoints is short, the full source is
        /// restored. For example, with 10 source points, 7 unselected and the selection cleared,
        /// 7≠10 triggers the rebuild.
        /// </summary>
        protected override void OnPointProviderPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnPointProviderPropertyChanged(sender, e);
            switch (e.PropertyName)
            {
                case "PointSource":
                    {
                        m_AllPoints = PointProvider.PointSource.ToList();
                        Refresh();
                    }
                    break;
                case "SelectedPoints":
                    {
                        m_SelectedPoints = PointProvider.SelectedPoints;
                        if (m_SelectedPoints.Count == 0 && m_AllPoints.Count != PointProvider.PointSource.Count)
                        {
                            m_AllPoints = PointProvider.PointSource.ToList();
                        }
                        UpdatePointSource();
                    }
                    break;
            }
        }

        /// <summary>
        /// RetainSelectionOnUpdate just flags a rebuild and notifies. ClearSelectionOnUpdate
        /// assigns an empty selection, which is handled through the SelectedPoints change path.
        /// Other behaviour types do nothing here.
        /// </summary>
        protected override void UpdateBehaviour(ILayerUpdateBehaviour behaviour)
        {
            if (behaviour is RetainSelectionOnUpdate)
            {
                UpdatePointSource();
            }
            else if (behaviour is ClearSelectionOnUpdate)
            {
                PointProvider.SelectedPoints = Enumerable.Empty<T>().AsI3DPointSet();
            }
        }

        /// <summary>
        /// Buffers are only marked for disposal and dropped here; Paint calls CleanUpBuffers on the
        /// context right after this. The refresh flag is set so the next Paint builds new buffers.
        /// </summary>
        protected override void DisposeBuffers()
        {
            if (m_SelectedPointsVAO != null)
            {
                m_SelectedPointsVAO.MarkForDisposal = true;
                m_SelectedPointsVAO = null;
            }
            if (m_UnselectedPointsVAO != null)
            {
                m_UnselectedPointsVAO.MarkForDisposal = true;
                m_UnselectedPointsVAO = null;
            }

            m_RefreshBuffers = true;
        }
    }
}
