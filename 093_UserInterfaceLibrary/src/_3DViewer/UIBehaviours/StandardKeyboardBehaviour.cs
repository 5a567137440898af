/*
 * Turns key presses into camera moves on the wrapped view and turns the Ctrl key into a switch for
 * an extra left-button behaviour. A and D rotate horizontally, W and S rotate vertically, I/K move
 * forward and back, J/L pan left and right and U/H pan up and down by MoveDistance, while Q/E move
 * by a fixed 10. SetLeftMouseButtonBehaviourOnCtrl must be called before Ctrl has any effect: it
 * registers the behaviour with the view model and keeps the returned id. Ctrl down then pushes
 * that id as the active state, and Ctrl up removes it.
 */
using System;
using System.Windows.Forms;
using UserInterfaceLibrary.Graphics;

namespace UserInterfaceLibrary._3DViewer.UIBehaviours;

internal class StandardKeyboardBehaviour : IKeyboardBehaviour
{
    private readonly IViewable<I3DViewerViewModel> m_view;

    /// <summary>
    /// Id returned by the view model for the Ctrl left-button behaviour; Guid.Empty means none is
    /// registered yet, and the Ctrl handlers then do nothing.
    /// </summary>
    private Guid m_LeftMouseButtonBehaviour;

    /// <summary>
    /// Step used by the I/K/J/L/U/H keys, in camera distance units; the constructor without a
    /// distance sets it to 1.0.
    /// </summary>
    private double m_MoveDistance;

    /// <inheritdoc/>
    public double MoveDistance
    {
        get
        {
            return m_MoveDistance;
        }

        set
        {
            m_MoveDistance = value;
        }
    }

    /// <inheritdoc/>
    public void SetLeftMouseButtonBehaviourOnCtrl(IMouseButtonBehaviour mouseButtonBehaviour)
    {
        // Calling this again stores a fresh id, so Ctrl pushes only the newest behaviour; the
        // earlier one stays in the model's dictionary.
        m_LeftMouseButtonBehaviour = m_view.Model.UIBehaviour.AddModifiedLeftMouseButtonBehaviour(mouseButtonBehaviour);
    }

    /// <summary>
    /// Initialises a new instance of the <see cref="StandardKeyboardBehaviour"/> class.
    /// </summary>
    /// <param name="view">An <see cref="IViewable{T}"/>.</param>
    public StandardKeyboardBehaviour(IViewable<I3DViewerViewModel> view)
        : this(view, 1.0)
    {
    }

    /// <summary>
    /// Initialises a new instance of the <see cref="StandardKeyboardBehaviour"/> class.
    /// </summary>
    /// <param name="view">An <see cref="IViewable{T}"/>.</param>
    /// <param name="moveDistance">The camera move distance.</param>
    public StandardKeyboardBehaviour(IViewable<I3DViewerViewModel> view, double moveDistance)
    {
        m_view = view ?? throw new ArgumentNullException(nameof(view));
        m_MoveDistance = moveDistance;
        m_LeftMouseButtonBehaviour = Guid.Empty;
    }

    /// <inheritdoc/>
    public void HandleKeyDown(Keys key)
    {
        // Each key-down moves the camera by one fixed step, so holding a key moves it as often as
        // key-down events arrive; keys not listed are ignored.
        switch (key)
        {
            case Keys.A:
                keyDownA();
                break;
            case Keys.D:
                keyDownD();
                break;
            case Keys.W:
                keyDownW();
                break;
            case Keys.S:
                keyDownS();
                break;
            case Keys.I:
                keyDownI();
                break;
            case Keys.K:
                keyDownK();
                break;
            case Keys.J:
                keyDownJ();
                break;
            case Keys.L:
                keyDownL();
                break;
            case Keys.U:
                keyDownU();
                break;
            case Keys.H:
                keyDownH();
                break;
            case Keys.Q:
                keyDownQ();
                break;
            case Keys.E:
                keyDownE();
                break;
            case Keys.ControlKey:
                keyDownControl();
                break;
            default: break;
        }
    }

    /// <inheritdoc/>
    public void HandleKeyUp(Keys key)
    {
        // Only Ctrl has key-up handling; camera moves are one-shot per key-down and have nothing
        // to undo.
        if (key == Keys.ControlKey)
        {
            keyUpControl();
        }
    }

    private void keyDownA()
    {
        // Rotations use a fixed step of 0.02 per key-down that does not scale with MoveDistance;
        // the sign sets the direction, so A and D, and W and S, cancel each other.
        m_view.Camera.RotateHorizontal((MathsLib.Angle)(-0.02));
    }

    private void keyDownD()
    {
        m_view.Camera.RotateHorizontal((MathsLib.Angle)0.02);
    }

    private void keyDownW()
    {
        m_view.Camera.RotateVertical((MathsLib.Angle)(-0.02));
    }

    private void keyDownS()
    {
        m_view.Camera.RotateVertical((MathsLib.Angle)0.02);
    }

    private void keyDownQ()
    {
        m_view.Camera.MoveForwardAndBackward(10.0);
    }

    private void keyDownE()
    {
        m_view.Camera.MoveForwardAndBackward(-10.0);
    }

    private void keyDownI()
    {
        m_view.Camera.MoveForwardAndBackward(MoveDistance);
    }

    private void keyDownK()
    {
        m_view.Camera.MoveForwardAndBackward(-MoveDistance);
    }

    private void keyDownJ()
    {
        m_view.Camera.PanLeftRight(-MoveDistance);
    }

    private void keyDownL()
    {
        m_view.Camera.PanLeftRight(MoveDistance);
    }

    private void keyDownU()
    {
        m_view.Camera.PanUpDown(MoveDistance);
    }

    private void keyDownH()
    {
        m_view.Camera.PanUpDown(-MoveDistance);
    }

    private void keyDownControl()
    {
        // PushModifiedState adds nothing while the same id is already on top of the state stack,
        // so repeated Ctrl key-down events add only one entry.
        if (m_LeftMouseButtonBehaviour != Guid.Empty)
        {
            m_view.Model.UIBehaviour.PushModifiedState(m_LeftMouseButtonBehaviour);
        }
    }

    private void keyUpControl()
    {
        if (m_LeftMouseButtonBehaviour != Guid.Empty)
        {
            // RemoveModifiedState takes every entry for this id off the stack, so one key-up
            // undoes the Ctrl state even if it was pushed more than once.
            m_view.Model.UIBehaviour.RemoveModifiedState(m_LeftMouseButtonBehaviour);
        }
    }
}
