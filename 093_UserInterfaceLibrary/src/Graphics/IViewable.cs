/*
 * A viewport bound to a camera and to input handlers. It can zoom to extent, paint and capture a
 * screenshot, and it publishes a ViewUpdated event.
 */
using MathsLib;
using System;
using System.Drawing;

namespace UserInterfaceLibrary.Graphics
{
    public interface IViewable : IViewPort, IDisposable
    {
        IControlUIHandlers UIHandlers {  get; }
        ICamera Camera { get; }

        bool SuppressPaint { get; set; }

        void ZoomToExtent(double scale = 1);
        void ZoomToExtent(Vector3d cameraDirection, double scale = 1);
        void Paint(bool reducePoints = false);

        Bitmap TakeScreenShot();

        event EventHandler ViewUpdated;
    }

    /// <summary>
    /// T is covariant (out), so an IViewable of a derived model can be used wherever an IViewable
    /// of its base model is expected.
    /// </summary>
    public interface IViewable<out T> : IViewable, IViewPort, IDisposable where T : IViewModel
    {
        T Model { get; }

        void NotifyViewUpdated();
    }
}
