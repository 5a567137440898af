/*
 * Describes a block colour map by its block count, its divider count and its colour list, with
 * change notification.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;

namespace PointsLib.Rendering;

public interface IBlockColourMapWithOverflow : IColourMap, INotifyPropertyChanged
{
  public int NumberOfBlocks { get; }
  public int NumberOfDividers { get; }
  public List<Color> Colours { get; }
}
