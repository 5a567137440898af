/*
 * Extends the colour map with rendering to a bitmap of the requested width and height.
 */
using System.ComponentModel;
using System.Drawing;

namespace PointsLib.Rendering;

public interface IGradientColourMap : IColourMap, INotifyPropertyChanged
{
  Bitmap GetImage(int width, int height);
}
