/*
 * A static class with no members, so nothing in it can be called.
 */
namespace PointsLib.Communication
{
  public static class WebNotification
  {
  }
}
