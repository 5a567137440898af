/*
 * One drawable layer of 3D points. It reports its count, centre, extent and name, paints itself
 * onto a graphics surface, and keeps its own selection. That selection can be driven by planar or
 * polygonal selectors, by a line given by two vectors a and n, by a specific point, or by screen
 * XY bounds, points and polygons. Colour can be set by Z range, intensity or log intensity.
 */
using PointsLib;
using System;
using SpatialColor = System.Drawing.Color;
using UserInterfaceLibrary.Graphics;

namespace UserInterfaceLibrary._3DViewer
{
    public interface IViewLayer : IDisposable
    {
        /// <summary>
        /// Uses the ViewLayerChangedEventHandler delegate declared at the end of this namespace
        /// block.
        /// </summary>
        event ViewLayerChangedEventHandler ViewLayerChanged;

        long PointCount { get; }
        I3DCoordinate CentralCoordinate { get; }
        I3DExtent Extent { get; }
        double DistanceScale { get; }
        bool HasDefinedCentre { get; }
        bool IsSelectionEnabled { get; set; }
        bool IsVisible { get; set; }
        string LayerName { get; }

        void Paint(IGraphics context);
        void UpdatePointSize(int screenWidth, float pointSize);
        /// <summary>
        /// Both overloads take the screen width together with the size. The second also takes a
        /// size for selected points.
        /// </summary>
        void UpdatePointSize(int screenWidth, float pointSize, float selectedPointSize);
        void UpdateSelectionFromPlanarBounds(PlanarSelector theSelection);
        /// <summary>
        /// Try pattern: the bool result pairs with an out list of the selected coordinates.
        /// </summary>
        bool TryUpdateSelectionUsingSpecificPoint(I3DCoordinate point, bool maintainCurrentSelection, out System.Collections.Generic.List<I3DCoordinate> selectedPoints);
        System.Collections.Generic.List<I3DCoordinate> UpdateSelectionFromPoint(MathsLib.Vector3d a, MathsLib.Vector3d n, bool maintainCurrentSelection);
        void ClearSelectedPoints();
        /// <summary>
        /// The WithReturn and plain forms differ only in whether a list of coordinates comes back.
        /// </summary>
        System.Collections.Generic.List<I3DCoordinate> UpdateSelectionFromPolygonalSelectorWithReturn(PolygonalSelector poly);
        void UpdateSelectionFromPolygonalSelector(PolygonalSelector poly);
        System.Collections.Generic.List<I3DCoordinate> GetSelectionFromPolygonSelector(PolygonalSelector poly);
        void UpdateSelectionFromXYBounds(I2DCoordinate topLeft, I2DCoordinate bottomRight);
        void SingleSelectionFromXY(I2DCoordinate point);
        void PolygonSelectionFromXYPoints(System.Collections.Generic.IEnumerable<I2DCoordinate> vertices);
        MathsLib.Vector3d GetLineIntersectionPoint(MathsLib.Vector3d a, MathsLib.Vector3d n);
        /// <summary>
        /// minZ and maxZ default to float.NaN when omitted. NaN is unequal to everything, itself
        /// included, so implementations must test it with float.IsNaN rather than ==. The second
        /// overload adds a default colour.
        /// </summary>
        void SetColourisation(bool isColourised, float minZ = float.NaN, float maxZ = float.NaN);
        void SetColourisation(bool isColourised, SpatialColor defaultColor, float minZ = float.NaN, float maxZ = float.NaN);
        /// <summary>
        /// Colour channels are bytes, each ranging from 0 to 255.
        /// </summary>
        void SetSelectedPointsColour(byte alpha, byte red, byte green, byte blue);

        /// <summary>
        /// minimum and maximum are ushort intensities from 0 to 65535, each paired with an end
        /// colour.
        /// </summary>
        void ColourByIntensity(ushort minimum, ushort maximum, SpatialColor minimumColour, SpatialColor maximumColour);
        void ColourByLogIntensity(ushort minimum, ushort maximum, SpatialColor minimumColour, SpatialColor maximumColour);
  
    }

    /// <summary>
    /// Has the same shape as System.EventHandler but is a distinct delegate type, so an
    /// EventHandler instance cannot be assigned to it directly.
    /// </summary>
    public delegate void ViewLayerChangedEventHandler(object sender, System.EventArgs e);
}
