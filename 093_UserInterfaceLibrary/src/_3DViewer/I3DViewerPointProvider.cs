/*
 * Supplies a viewer with a colourable point set, the currently selected subset, and the polygon
 * and plane selectors, with property-change notification. PointSource is read-only here.
 */
using PointsLib;
using PointsLib.Rendering;
using System.ComponentModel;

namespace UserInterfaceLibrary._3DViewer
{
    public interface I3DViewerPointProvider<T> : INotifyPropertyChanged where T: IColourable3DPoint
    {
        I3DPointSet<T> PointSource { get; }

        I3DPointSet<T> SelectedPoints { get; set; }

        void ClearSelection();

        PolygonalSelector PolygonSelector { get; set; }
        PlanarSelector PlaneSelector { get; set; }
    }
}
