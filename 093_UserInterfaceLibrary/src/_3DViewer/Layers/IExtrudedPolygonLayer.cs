/*
 * An editable extruded polygon layer. It measures the distance to the closest vertex or edge from
 * a 2D or 3D coordinate, and it selects, moves, inserts and deletes vertices. It can also be
 * highlighted. The generic form exposes the vertices and the selected vertex with a concrete
 * coordinate type.
 */
using PointsLib;
using PointsLib.Shapes;

namespace UserInterfaceLibrary._3DViewer.Layers
{
    public interface IExtrudedPolygonLayer : IBoundingBoxViewLayer
    {
        bool IsHighlighted { get; set; }

        /// <summary>
        /// HasSelectedVertex is read-only; the selection changes only through SelectVertex,
        /// SelectLine and ClearSelection.
        /// </summary>
        bool HasSelectedVertex { get; }
        void SelectVertex(I3DCoordinate selectionPoint);

        void SelectLine(I3DCoordinate selectionPoint);
        void ClearSelection();

        void MoveSelectedVertexTo(I2DCoordinate coordinate);
        void MoveSelectedVertexTo(I3DCoordinate coordinate);
        double DistanceToClosestVertex(I3DCoordinate coordinate);
        double DistanceToClosestVertex(I2DCoordinate coordinate);
        
        (I2DLine line, double distance) DistanceToClosestLine(I2DCoordinate coordinate);
        (I2DLine line, double distance) DistanceToClosestLine(I3DCoordinate coordinate);

        /// <summary>
        /// Takes an I2DLine, the same type that DistanceToClosestLine returns in its tuple
        /// alongside the distance.
        /// </summary>
        void InsertVertexOnLine(I2DLine line, I2DCoordinate coordinate);

        void DeleteSelectedVertex();
    }

    public interface IExtrudedPolygonLayer<T>: IExtrudedPolygonLayer where T : I3DCoordinate
    {
        System.Collections.Generic.IEnumerable<T> Vertices { get; }
        T SelectedVertex { get; }
    }
}
