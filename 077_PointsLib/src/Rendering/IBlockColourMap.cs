/*
 * Extends the colour map contract with a list of step values and a list of colours.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;

namespace PointsLib.Rendering;

public interface IBlockColourMap : IColourMap, INotifyPropertyChanged
{
  public List<double> Steps { get; }

  public List<Color> Colours { get; }
}
