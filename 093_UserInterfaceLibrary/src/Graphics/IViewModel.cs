/*
 * A model that a viewer can frame: it reports a bounding radius and a central coordinate, and
 * raises property-change notifications.
 */
using MathsLib;
using System.ComponentModel;

namespace UserInterfaceLibrary.Graphics
{
    public interface IViewModel : INotifyPropertyChanged
    {
        double BoundingRadius { get; }
        Vector3d CentralCoordinate { get; }
    }
}
