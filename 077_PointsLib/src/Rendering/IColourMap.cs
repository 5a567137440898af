/*
 * Defines a named mapping from values to colours, bounded by a minimum and maximum, with its own
 * neutral-zone colour.
 */
using System.ComponentModel;
using System.Drawing;

namespace PointsLib.Rendering;

public interface IColourMap: INotifyPropertyChanged
{
  string DisplayName { get; }
  double Range { get; }

  double Maximum { get; }
  double Minimum { get; }

  double NeutralZone { get; }

  Color NeutralZoneColour { get; }

  Color GetColor(double value);
}
