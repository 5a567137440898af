using PointsLib;
using System;
using UserInterfaceLibrary.Graphics;

namespace UserInterfaceLibrary._3DViewer.UIBehaviours;

/// <summary>
/// Simple mouse behaviour that zooms in and out.
/// </summary>
public class ZoomMouseButtonBehaviour : IMouseButtonBehaviour, IDisposable
{
    /// <inheritdoc/>
    private readonly IViewable<IViewModel> m_view;

    /// <inheritdoc/>
    private I2DCoordinate m_DownPosition;

    /// <summary>
    /// Focus per move distance in comparison to world boundary.
    /// </summary>
    private const double s_ZoomIncrement = 0.05;

    /// <summary>
    /// The tolerance used to detect the mouse moving up and down.
    /// </summary>
    private const double s_ZoomTolerance = 2.0;

    /// <summary>
    /// Initialises a new instance of the <see cref="ZoomMouseButtonBehaviour"/> class.
    /// </summary>
    /// <param name="view">An <see cref="IViewable{T}"/>.</param>
    internal ZoomMouseButtonBehaviour(IViewable<IViewModel> view)
    {
        m_view = view ?? throw new ArgumentNullException(nameof(view));
    }

    /// <inheritdoc/>
    public void HandleMouseDown(I2DCoordinate position, int clickCount, int controlWidth, int controlHeight)
    {
        m_DownPosition = position;
    }

    /// <inheritdoc/>
    public void HandleMouseMoved(I2DCoordinate position, int control_width, int control_height)
    {
        // do nothing when mouse is moved
    }

    /// <inheritdoc/>
    public void HandleMouseDragged(I2DCoordinate position, int control_width, int control_height)
    {
        // Drags zoom by a fixed step per event in the direction of vertical movement; the drag
        // size sets only the direction, not the amount.
        ArgumentNullException.ThrowIfNull(position);

        // A drag can arrive without a preceding down on this behaviour, for example after a chord,
        // so the first drag position becomes the reference.
        m_DownPosition ??= position;

        var dy = position.Y - m_DownPosition.Y;
        // The step is 5% of the bounding radius; a radius of 200 gives 10 units per drag event.
        var boundary = m_view.Model.BoundingRadius * s_ZoomIncrement;

        // Movement within 2 pixels either way is ignored as jitter, but the reference is still
        // updated below.
        if (dy > s_ZoomTolerance)
        {
            m_view.Camera.MoveForwardAndBackward(boundary);
        }
        else if (dy < -s_ZoomTolerance)
        {
            m_view.Camera.MoveForwardAndBackward(-boundary);
        }

        // Each step is measured from the last event, not from where the drag began, so slow drags
        // under the tolerance never zoom.
        m_DownPosition = position;
    }

    /// <inheritdoc/>
    public void HandleMouseUp(I2DCoordinate position, int clickCount, int controlWidth, int controlHeight)
    {
        // do nothing on mouse up
    }

    /// <inheritdoc/>
    public void Interrupt()
    {
        // no feedback timer to stop
    }

    /// <inheritdoc/>
    public void Paint2D(IGraphics context, int width, int height)
    {
        // no drawing required
    }

    /// <inheritdoc/>
    public void Dispose()
    {
        // no managed resources to dispose
    }
}
