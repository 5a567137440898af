/*
 * Pairs bitmap creation with the projection that maps monitorable items to 2D coordinates.
 */
using PointsLib.Monitoring;
using System.Drawing;

namespace PointsLib.Projections;

public interface IBitmapRenderingMethodolgy
{
  public Bitmap CreateBitmap();
  public IProjection<I2DCoordinate, IMonitorable> Projection { get; }
}
