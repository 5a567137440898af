/*
 * Re-declares PointSource with 'new' to add a setter, which hides the read-only member of the base
 * provider.
 */
using PointsLib;
using PointsLib.Rendering;
using System.ComponentModel;

namespace UserInterfaceLibrary._3DViewer
{
    public interface I3DViewerSettablePointProvider<T> : I3DViewerPointProvider<T>, INotifyPropertyChanged
        where T : IColourable3DPoint
    {
        public new I3DPointSet<T> PointSource { get; set; }
    }
}
