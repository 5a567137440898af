using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using MathsLib;
using PointsLib;
using PointsLib.Rendering;
using PointsLib.Shapes;
using System.Drawing;
using System.Windows;
using UserInterfaceLibrary.Extensions;
using UserInterfaceLibrary.Graphics;

namespace UserInterfaceLibrary._3DViewer.Layers
{
    /// <summary>
    /// Class that describes a complex polygon of straight lines in 2D, 
    /// but then extrudes those lines vertically to create a sold object
    /// </summary>
    public class ExtrudedPolygon3DViewerLayer<T> : BasicPointViewLayer<T>, IExtrudedPolygonLayer<T> where T : IColourable3DPoint
    {
        /// <summary>
        /// local accessor for the point provider's list of points as a polygon
        /// </summary>
        private I2DPolygon m_Polygon;

        //some default colours for lines and points
        private const float s_LineWidth = 1f;

        private const float s_EnlargedVertexSize = 10f;
        private readonly System.Drawing.Color s_LineColour = System.Drawing.Color.FromArgb(0, 255, 0);
        private readonly System.Drawing.Color s_SelectedColour = System.Drawing.Color.Purple;

        //Used for determining if any vertex/line is currently selected
        private readonly T s_DefaultVertexSelection = default;

        private readonly I2DLine s_DefaultLineSelection = default;
        /// <summary>
        /// Walls default to a height of 10 above MinZ (0).
        /// </summary>
        private float m_MaxZ = s_EnlargedVertexSize;
        private float m_MinZ;
        private bool m_IsHighlighted = false;
        private T m_SelectedVertex = default;
        private I2DLine m_SelectedLine = default;

        private List<IVertexArrayObject> m_VAOs = new List<IVertexArrayObject>();

        public ExtrudedPolygon3DViewerLayer(string layerName, I3DViewerPointProvider<T> pointProvider,
            ILayerUpdateBehaviour updateBehaviour = default) : base(layerName, default)
        {
            // Registers the provider first so later point changes reach
            // OnPointProviderPropertyChanged; the updateBehaviour argument is ignored and the base
            // gets default, so clear-selection applies.
            SetProvider(pointProvider); //to trigger point updates
            // The polygon keeps only X and Y; Z of the source points is dropped and replaced by
            // MinZ/MaxZ when drawn.
            m_Polygon = ShapeFactory.Create2DPolygon(
                pointProvider.PointSource.Select(x => CoordinateFactory.Create2DCartesian(x.X, x.Y)));
            UpdatePointSource();
        }

        public override long PointCount
        {
            get
            {
                return PointProvider.PointSource.Count;
            }
        }

        public float MaxZ
        {
            get
            {
                return m_MaxZ;
            }
            set
            {
                if (m_MaxZ != value)
                {
                    m_MaxZ = value;
                    // Walls are rebuilt on the next Paint, not here.
                    m_RefreshBuffers = true;
                }
            }
        }
        public float MinZ
        {
            get
            {
                return m_MinZ;
            }
            set
            {
                if (m_MinZ != value)
                {
                    m_MinZ = value;
                    m_RefreshBuffers = true;
                }
            }
        }

        public bool IsHighlighted
        {
            get
            {
                return m_IsHighlighted;
            }
            set
            {
                if (m_IsHighlighted != value)
                {
                    m_IsHighlighted = value;
                    m_RefreshBuffers = true;
                }
            }
        }

        public bool HasSelectedVertex
        {
            get
            {
                return IsAVertexSelected();
            }
        }

        public IEnumerable<T> Vertices
        {
            get
            {
                return PointProvider.PointSource;

            }
        }

        public T SelectedVertex
        {
            get
            {
                return m_SelectedVertex;
            }
            private set
            {
                m_SelectedVertex = value;
                m_RefreshBuffers = true;
            }
        }

        public I2DLine SelectedLine
        {
            get
            {
                return m_SelectedLine;
            }
            private set
            {
                m_SelectedLine = value;
                m_RefreshBuffers = true;
            }
        }

        //the colour used to draw the lines bwetween points
        private System.Drawing.Color DrawColour
        {
            get
            {
                return !m_IsColourised ? s_LineColour : m_ColouriseColour;
            }
        }

        public override void Paint(IGraphics context)
        {
            context = context ?? throw new ArgumentNullException(nameof(context));

            // Buffers are rebuilt only when something marked them dirty; otherwise the VAOs pushed
            // earlier stay in use.
            if (m_RefreshBuffers)
            {
                DisposeBuffers();
                // Old VAOs are marked for disposal first, then the context frees them, before new
                // ones are pushed.
                context.CleanUpBuffers(force: true);

                if (IsHighlighted)
                {
                    //loop through each vertex and draw a line from max to min in Z
                    var edgeStarts = m_Polygon.Vertices.SelectMany(x => GetHighAndLowVertices(x, MaxZ, MinZ));

                    // Two points per vertex, at MaxZ and MinZ; both turn the selected colour when
                    // the vertex's X and Y match the selection, whatever its Z.
                    var edgePoints = context.PushPoints(edgeStarts.Select(x => x.AsColourablePoint(colour: IsSelectedCoordinate(x) ? s_SelectedColour : DrawColour).ToPointDataContainer()).ToArray());
                    edgePoints.PointSize = s_EnlargedVertexSize;
                    m_VAOs.Add(edgePoints);
                }

                //draw each line (the edge of the polygon)
                foreach (var edge in m_Polygon.Edges)
                {
                    //default colour
                    var colour = edge == SelectedLine ? s_SelectedColour : DrawColour;
                    //edge colour
                    var lineVAO = DrawingFunctions.DrawSquareOnZAxis(context, colour, edge, MaxZ, MinZ);
                    lineVAO.LineWidth = s_LineWidth;
                    m_VAOs.Add(lineVAO);
                }

                m_RefreshBuffers = false;
            }
        }

        public void ClearSelection()
        {
            SelectedVertex = s_DefaultVertexSelection;
            SelectedLine = s_DefaultLineSelection;
            NotifyViewLayerChanged();
        }

        public void MoveSelectedVertexTo(I3DCoordinate coordinate)
        {
            MoveSelectedVertexTo(CoordinateFactory.Create2DCartesian(coordinate.X, coordinate.Y));
        }

        public void MoveSelectedVertexTo(I2DCoordinate coordinate)
        {
            if (IsAVertexSelected())
            {
                //the point to move
                var pointToMove = PointProvider.PointSource.FirstOrDefault(x => IsSelectedCoordinate(x));
                // Nothing in the source matches the selection on X and Y, so nothing is moved.
                if (pointToMove == null)
                {
                    return;
                }
                //copy the point source as a list
                var originalSet = PointProvider.PointSource.ToList();
                //locate which index the point to move is at
                int index = originalSet.IndexOf(pointToMove);
                //create the new point with the value of the current selection
                var newPoint = (T)CoordinateFactory.CreateColourable3DCartesian(coordinate.X, coordinate.Y, z: 0, 0, 0, 0);
                //update the point source at that index
                originalSet[index] = newPoint;
                SelectedVertex = newPoint;

                // A new provider replaces the old one rather than editing it, and the polygon is
                // rebuilt from it so both stay in step.
                PointProvider = GenericPointProviderFactory.CreateGenericPointProvider(originalSet.AsI3DPointSet());
                m_Polygon = ShapeFactory.Create2DPolygon(PointProvider.PointSource.Select(x => new PointXY(x.X, x.Y)));
                UpdatePointSource();
            }
        }

        public void InsertVertexOnLine(I2DLine lineToInsertVertex, I2DCoordinate coordinate)
        {

            //split this point into 2 segments, but can be changed to multiple segments
            var allNewLines = new List<I2DLine>();
            foreach (var l in m_Polygon.Edges)
            {
                // Only the edge equal to the given line is split into two at the coordinate; if
                // none matches, the polygon is rebuilt unchanged.
                if (l == lineToInsertVertex) //we've found the line to split
                {
                    allNewLines.Add(ShapeFactory.Create2DLine(l.Start, coordinate));
                    allNewLines.Add(ShapeFactory.Create2DLine(coordinate, l.End));
                }
                else
                {
                    //add them as is
                    allNewLines.Add(l);
                }
            }
            m_Polygon = ShapeFactory.Create2DPolygon(allNewLines);
            // Every point is rebuilt at Z 0, so any Z on the old source points is lost after an
            // insert.
            PointProvider = GenericPointProviderFactory.CreateGenericPointProvider(
                m_Polygon.Vertices.Select(x => (T)CoordinateFactory.CreateColourable3DCartesian(x.X, x.Y, z: 0, 0, 0, 0)).AsI3DPointSet());
            UpdatePointSource();
        }

        //gets the distance to the closest vertex

        public double DistanceToClosestVertex(I3DCoordinate coordinate)
        {;
            // Distance is full 3D to a source point, so the Z of both points counts.
            return (GetClosestPoint(coordinate).AsVector3d() - coordinate.AsVector3d()).Magnitude;
        }

        //gets the distance to the closest vertex in 2d

        public double DistanceToClosestVertex(I2DCoordinate coordinate)
        {
            // Runs at Z 0, so source points with nonzero Z come out farther away than their plan
            // distance.
            return DistanceToClosestVertex(CoordinateFactory.Create3DCartesian(coordinate.X, coordinate.Y, 0));
        }

        //gets the closest line in the polygon to the point given, and the distance to it

        public (I2DLine, double) DistanceToClosestLine(I3DCoordinate coordinate)
        {
            return DistanceToClosestLine(CoordinateFactory.Create2DCartesian(coordinate.X, coordinate.Y));
        }

        //gets the closest line in the polygon to the point given, and the distance to it

        public (I2DLine, double) DistanceToClosestLine(I2DCoordinate coordinate)
        {
            //return the index of the smallest (ie closest) distance from the test point to each line
            I2DLine closestLine = null;
            // With no edges this returns a null line and double.MaxValue.
            double lowestDistance = double.MaxValue;
            foreach (var line in m_Polygon.Edges)
            {
                var distance = line.ShortestDistanceToLineFrom(coordinate);
                // Strict less-than keeps the first of equally close edges.
                if (distance < lowestDistance)
                {
                    lowestDistance = distance;
                    closestLine = line;
                }
            }
            return (closestLine, lowestDistance);
        }

        public void SelectVertex(I3DCoordinate selectionCoordinate)
        {
            SelectedVertex = GetClosestPoint(selectionCoordinate);
        }

        public void SelectLine(I3DCoordinate point)
        {
            // Item1 may be null when the polygon has no edges, which leaves no line selected.
            SelectedLine = DistanceToClosestLine(point).Item1;
        }

        public void DeleteSelectedVertex()
        {
            if (IsAVertexSelected())
            {
                // Except removes every item equal to the selection and also any duplicates in the
                // source, so repeated points collapse to one.
                var points = PointProvider.PointSource.Except(new List<T> { SelectedVertex }).ToList();
                SelectedVertex = s_DefaultVertexSelection;
                PointProvider = GenericPointProviderFactory.CreateGenericPointProvider(points.AsI3DPointSet());
                m_Polygon = ShapeFactory.Create2DPolygon(PointProvider.PointSource.Select(x => CoordinateFactory.Create2DCartesian(x.X, x.Y)));
                UpdatePointSource();
            }
        }

        //this close to handle a selection of a vertex, not a line
        private bool IsAVertexSelected()
        {
            // Rejects both null and the default value, which covers reference and value types of
            // T.
            return SelectedVertex != null && !SelectedVertex.Equals(s_DefaultVertexSelection);
        }

        //Returns if the given coordinate is the same as the selected coordinate, where Z does not matter

        private bool IsSelectedCoordinate(I3DCoordinate coordinate)
        {
            return IsAVertexSelected() && DoXYCoordinatesMatch(coordinate, SelectedVertex);
        }

        #region OverriddenMethods

        protected override void OnPointProviderPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnPointProviderPropertyChanged(sender, e);

            // The layer behaviour runs only for PointSource changes; every other property still
            // marks buffers dirty below.
            if (e.PropertyName == "PointSource")
            {
                //only reload points when the point source changes
                m_Polygon = ShapeFactory.Create2DPolygon(PointProvider.PointSource.Select(x => CoordinateFactory.Create2DCartesian(x.X, x.Y)));
                Refresh();
            }

            UpdatePointSource();
        }

        protected override void UpdateBehaviour(ILayerUpdateBehaviour behaviour)
        {
            //call update point source here, to ensure that if the layer update behaviour
            //does not deem it necessary to call this we don't fall into an improper state
            UpdatePointSource();
        }

        #endregion OverriddenMethods

        private void UpdatePointSource()
        {
            m_RefreshBuffers = true;
            NotifyViewLayerChanged();
        }

        private bool DoXYCoordinatesMatch(I3DCoordinate point1, I3DCoordinate point2)
        {
            // Exact floating-point equality; a point moved by even a rounding error no longer
            // matches.
            return point1.X == point2.X && point1.Y == point2.Y;
        }

        private T GetClosestPoint(I3DCoordinate point)
        {
            // Parallel search over the whole source for the nearest point in 3D; an empty source
            // leaves no point to return.
            return PointProvider.PointSource.AsParallel().MinElement(
                pt => (point.AsVector3d() - pt.AsVector3d()).Magnitude);
        }

        private IEnumerable<I3DCoordinate> GetHighAndLowVertices(I2DCoordinate coordinate, float maxZ, float minZ)
        {
            yield return CoordinateFactory.Create3DCartesian(coordinate.X, coordinate.Y, maxZ);
            yield return CoordinateFactory.Create3DCartesian(coordinate.X, coordinate.Y, minZ);
        }

        protected override void VisibilityChanged()
        {
           //make each vertex visible or not
           foreach(var vao in m_VAOs)
            {
                vao.IsVisible = this.IsVisible;
            }
        }

        protected override void DisposeBuffers()
        {
            foreach (var vao in m_VAOs)
            {
                vao.MarkForDisposal = true;
            }
            m_VAOs.Clear();
            
            m_RefreshBuffers = true;
        }
    }
}
