using System;
using System.Windows.Forms;
using UserInterfaceLibrary.Graphics;

namespace UserInterfaceLibrary._3DViewer.UIBehaviours;

/// <summary>
/// Default mouse wheel behaviour - moves camera position forward and back.
/// </summary>
public class ZoomScrollWheelBehaviour : IScrollWheelBehaviour
{
    /// <summary>
    /// The input view.
    /// </summary>
    private readonly IViewable<IViewModel> m_View;

    /// <summary>
    /// The amount of 'zoom' out required to have 'dragged' the camera the whole distance of the mouse wheel delta.
    /// </summary>
    private int m_WheelDelta = SystemInformation.MouseWheelScrollDelta;

    /// <summary>
    /// Wheel delta received but not yet applied as a whole step.
    /// </summary>
    private int m_PendingDelta;

    /// <summary>
    /// Initialises a new instance of the <see cref="ZoomScrollWheelBehaviour"/> class.
    /// </summary>
    /// <param name="view">An <see cref="IViewable{T}"/>.</param>
    internal ZoomScrollWheelBehaviour(IViewable<IViewModel> view)
    {
        m_View = view ?? throw new ArgumentNullException(nameof(view));
    }

    /// <inheritdoc/>
    public void HandleScrollDown(int delta)
    {
        DoZoom(delta);
    }

    /// <inheritdoc/>
    public void HandleScrollUp(int delta)
    {
        DoZoom(delta);
    }

    private void DoZoom(int delta)
    {
        // Deltas are accumulated: with the common delta of 120, one notch moves 1 unit and smaller
        // deltas add up until they reach 120. The sign of delta sets the direction, so up and down share this path.
        m_PendingDelta += delta;
        int steps = m_PendingDelta / m_WheelDelta;
        m_PendingDelta -= steps * m_WheelDelta;
        m_View.Camera.MoveForwardAndBackward(steps);
    }

    /// <inheritdoc/>
    public void Interrupt()
    {
        // no feedback timer to stop
    }

    /// <inheritdoc/>
    public void Paint2D(IGraphics context, int width, int height)
    {
        // no drawing required.
    }
}
