/*
 * Edits the vertices of extruded polygon layers from screen positions: select, delete, move or
 * insert. Separate calls switch into each mode. Deletion outcomes are published through
 * VertexDeletionStatusChanged with a VertexDeletionResult.
 */
using PointsLib;
using System;
using UserInterfaceLibrary.Enumerations;
using UserInterfaceLibrary.Graphics;

namespace UserInterfaceLibrary._3DViewer
{
    public interface IExtrudedPolygonViewModel : IViewModel
    {
        event EventHandler<VertexDeletionResult> VertexDeletionStatusChanged;
        /// <summary>
        /// Only the select call returns a bool; the delete, move and insert calls return nothing.
        /// </summary>
        bool SelectVertexFromExtrudedPolygonLayers(I2DCoordinate screenPositionSelection);
        void SelectAndDeleteVertexFromExtrudedPolygonLayers(I2DCoordinate screenPositionSelection);
        void MoveSelectedVertexTo(I2DCoordinate screenPosition);
        void InsertVertexIntoExtrudedPolygonLayer(I2DCoordinate screenPositionSelection);

        void ClearVertexSelection();

        void ExtrudedVertexSelectionModeOn();
        void ExtrudedVertexDeletionModeOn();
        void ExtrudedVertexInsertionModeOn();
    }
}
