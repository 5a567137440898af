/*
 * Abstracts a rendering surface. Point, line and triangle data is pushed in and comes back as
 * vertex array objects, Render takes a camera, and Width, ScreenWidth and Height describe the
 * drawing area.
 */
using PointsLib;
using System;
using System.Collections.Generic;
using System.Drawing;
using UserInterfaceLibrary._3DViewer;

namespace UserInterfaceLibrary.Graphics
{
    public interface IGraphics : IDisposable
    {
        int Width { get; }
        int ScreenWidth { get; }
        int Height { get; }

        IPointsVAO PushPoints(PointDataContainer[] points);
        ILinesVAO PushLines(PointDataContainer[] vertices);
        ILinesVAO PushLineStrips(IEnumerable<I3DCoordinate> vertices, Color lineColor);
        ILinesVAO PushLineStrips(IEnumerable<I2DCoordinate> vertices, Color lineColor);
        ITriangleStripVAO PushTriangles(IEnumerable<I3DCoordinate> vertices, Color color);

        void Render(ICamera camera);
        /// <summary>
        /// force defaults to false, so a call with no argument asks for the non-forced cleanup.
        /// </summary>
        void CleanUpBuffers(bool force = false);

        void SetupViewport();
        Bitmap TakeScreenShot();
        double GetAspect();
    }
}
