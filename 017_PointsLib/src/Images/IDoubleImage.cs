/*
 * Image held as a two-dimensional array of doubles that can be rendered to a Bitmap.
 */
using System.Drawing;

namespace PointsLib.Images
{
    public interface IDoubleImage
    {
        double[,] ImageArray { get; }

        Bitmap GenerateBitMap();
    }
}
