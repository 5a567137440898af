/*
 * Base class for serializable shape data that gives change notification: subclasses call
 * notifyPropertyChanged after storing a new value, and PropertyChanged is raised with that name.
 */
using System.Runtime.Serialization;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace PointsLib.ControlPoints.ShapeData
{
  [DataContract]
  public abstract class ShapeDataBase : INotifyPropertyChanged
  {
    public event PropertyChangedEventHandler PropertyChanged;
    protected void notifyPropertyChanged([CallerMemberName] string property_name = "")
    {
      // Taking a local copy means a subscriber leaving between the null check and the call cannot
      // cause a null call.
      PropertyChangedEventHandler handler = this.PropertyChanged;
      if (handler != null)
      {
        handler(this, new PropertyChangedEventArgs(property_name));
      }
    }
  }
}
