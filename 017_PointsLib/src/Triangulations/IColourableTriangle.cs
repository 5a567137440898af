/*
 * Triangle with a settable colour whose reversed form is also colourable.
 */
using System.Drawing;

namespace PointsLib.Triangulations
{
    public interface IColourableTriangle : ITriangle
    {
        Color Colour { get; set; }
        new IColourableTriangle Reverse { get; }
    }
}
