/*
 * Routes control input to the behaviours held by an IViewerUIBehaviour: key and scroll events pass
 * straight through, and each mouse event goes to the left, middle, right or both-buttons
 * behaviour. Press flags for the left and right buttons are kept here. While both are down, every
 * mouse event goes to the both-buttons behaviour, and a stopwatch opens a half-second window in
 * which single-button events are dropped, so releasing a chord does not also fire single-button
 * actions. Whichever behaviour receives an event, the other button behaviours are interrupted so
 * that none of them keeps a stale drag going.
 */
using PointsLib;
using System;
using System.Diagnostics;
using System.Windows.Forms;
using UserInterfaceLibrary.Graphics;

namespace UserInterfaceLibrary._3DViewer.UIBehaviours;

/// <summary>
/// Container class for bridging <see cref="IControlUIHandlers"/> implementing classes to
/// <see cref="I3DViewerViewUIBehaviours"/> and it's components.
/// </summary>
public class UIHandlerAdapter : IControlUIHandlers
{
    /// <summary>
    /// Measured from the last event dispatched while both buttons were down. For example, if left
    /// is released at t=0 it goes to the both-buttons behaviour and restarts the stopwatch; a right
    /// release at t=0.2s is dropped, and a left press at t=0.6s is handled normally.
    /// </summary>
    private static readonly TimeSpan s_BothButtonReleaseGracePeriod = TimeSpan.FromSeconds(0.5);

    private readonly IViewerUIBehaviour m_uiBehaviour;
    /// <summary>
    /// Not started until the first chord, and the IsRunning check keeps the grace window from
    /// applying before then.
    /// </summary>
    private readonly Stopwatch m_timeSinceBothPressed = new();

    private bool m_LeftPressed;
    private bool m_RightPressed;
    /// <summary>
    /// True only between the second press and the first release of a left+right chord; middle
    /// presses do not count.
    /// </summary>
    private bool BothPressed => m_LeftPressed && m_RightPressed;

    /// <summary>
    /// Initialises a new instance of the <see cref="UIHandlerAdapter"/> class.
    /// </summary>
    /// <param name="uiBehaviour">The target view to adapt.</param>
    public UIHandlerAdapter(IViewerUIBehaviour uiBehaviour)
    {
        m_uiBehaviour = uiBehaviour ?? throw new ArgumentNullException(nameof(uiBehaviour));
    }

    /// <inheritdoc/>
    public void HandleKeyDown(Keys key)
    {
        // With ?. nothing happens when the behaviour object has no keyboard handler;
        // ViewerUIBehaviour supplies a no-op fallback instead of null.
        m_uiBehaviour.KeyboardBehaviour?.HandleKeyDown(key);
    }

    /// <inheritdoc/>
    public void HandleKeyUp(Keys key)
    {
        m_uiBehaviour.KeyboardBehaviour?.HandleKeyUp(key);
    }

    /// <inheritdoc/>
    public void HandleMouseDown(I2DCoordinate position, MouseButtons button, int clickCount, int controlWidth, int controlHeight)
    {
        // Flags are set before dispatch, so the press that completes a chord is already sent to
        // the both-buttons behaviour rather than the single-button one.
        if (button == MouseButtons.Left)
            m_LeftPressed = true;
        if (button == MouseButtons.Right)
            m_RightPressed = true;

        // Each lambda forwards the same arguments; ActionForMouseButton chooses which lambda runs
        // and which behaviour it receives.
        ActionForMouseButton(
            button,
            (b) =>
            {
                b?.HandleMouseDown(position, clickCount, controlWidth, controlHeight);
            },
            (b) =>
            {
                b?.HandleMouseDown(position, clickCount, controlWidth, controlHeight);
            },
            (b) =>
            {
                b?.HandleMouseDown(position, clickCount, controlWidth, controlHeight);
            },
            (b) =>
            {
                b?.HandleMouseDown(position, clickCount, controlWidth, controlHeight);
            });
    }

    /// <inheritdoc/>
    public void HandleMouseDragged(I2DCoordinate position, MouseButtons button, int controlWidth, int controlHeight)
    {
        ActionForMouseButton(
            button,
            (b) =>
            {
                b?.HandleMouseDragged(position, controlWidth, controlHeight);
            },
            (b) =>
            {
                b?.HandleMouseDragged(position, controlWidth, controlHeight);
            },
            (b) =>
            {
                b?.HandleMouseDragged(position, controlWidth, controlHeight);
            },
            (b) =>
            {
                b?.HandleMouseDragged(position, controlWidth, controlHeight);
            });
    }

    /// <inheritdoc/>
    public void HandleMouseMoved(I2DCoordinate position, MouseButtons button, int controlWidth, int controlHeight)
    {
        // Move events are the only ones routed with five actions here in addition to
        // HandleMouseUp, so a move with no button held can still reach a behaviour.
        ActionForMouseButton(
            button,
            (b) =>
            {
                b?.HandleMouseMoved(position, controlWidth, controlHeight);
            },
            (b) =>
            {
                b?.HandleMouseMoved(position, controlWidth, controlHeight);
            },
            (b) =>
            {
                b?.HandleMouseMoved(position, controlWidth, controlHeight);
            },
            (b) =>
            {
                b?.HandleMouseMoved(position, controlWidth, controlHeight);
            },
            (b) =>
            {
                b?.HandleMouseMoved(position, controlWidth, controlHeight);
            });
    }

    /// <inheritdoc/>
    public void HandleMouseUp(I2DCoordinate position, MouseButtons button, int clickCount, int controlWidth, int controlHeight)
    {
        // The flags are cleared after dispatch, so the first button released in a chord is sent
        // to the both-buttons behaviour, and the grace period then swallows the second.
        ActionForMouseButton(
            button,
            (b) =>
            {
                b?.HandleMouseUp(position, clickCount, controlWidth, controlHeight);
            },
            (b) =>
            {
                b?.HandleMouseUp(position, clickCount, controlWidth, controlHeight);
            },
            (b) =>
            {
                b?.HandleMouseUp(position, clickCount, controlWidth, controlHeight);
            },
            (b) =>
            {
                b?.HandleMouseUp(position, clickCount, controlWidth, controlHeight);
            },
            (b) =>
            {
                b?.HandleMouseUp(position, clickCount, controlWidth, controlHeight);
            });

        if (button == MouseButtons.Left)
            m_LeftPressed = false;
        // Flags change only for left and right, so middle presses never form or break a chord.
        if (button == MouseButtons.Right)
            m_RightPressed = false;
    }

    /// <inheritdoc/>
    public void HandleScrollDown(int delta)
    {
        // Both scroll directions are forwarded with their delta unchanged; the scroll behaviour
        // interprets the sign.
        m_uiBehaviour.ScrollWheelBehaviour?.HandleScrollDown(delta);
    }

    /// <inheritdoc/>
    public void HandleScrollUp(int delta)
    {
        m_uiBehaviour.ScrollWheelBehaviour?.HandleScrollUp(delta);
    }

    /// <summary>
    /// Run an action related to a specific mouse button.
    /// </summary>
    /// <param name="button">The relevent button.</param>
    /// <param name="leftClickAction">The action to call if left button was pressed.</param>
    /// <param name="middleClickAction">The action to call if middle button was pressed.</param>
    /// <param name="rightClickAction">The action to call if right button was pressed.</param>
    /// <param name="bothButtonsClickAction">The action to call if left and right buttons were pressed.</param>
    /// <param name="noMouseButtonAction">The action to call if no mouse button is pressed.</param>
    private void ActionForMouseButton(
        MouseButtons button,
        Action<IMouseButtonBehaviour> leftClickAction,
        Action<IMouseButtonBehaviour> middleClickAction,
        Action<IMouseButtonBehaviour> rightClickAction,
        Action<IMouseButtonBehaviour> bothButtonsClickAction,
        Action<IMouseButtonBehaviour> noMouseButtonAction = null)
    {
        // The chord check comes first, so while both buttons are down the button argument is
        // ignored, including for middle-button events.
        if (BothPressed)
        {
            // Restarting on every chord event, not just the first, keeps the grace window measured
            // from the most recent one.
            m_timeSinceBothPressed.Restart();
            bothButtonsClickAction.Invoke(m_uiBehaviour.BothMouseButtonBehaviour);
            // The single-button behaviours may have started a drag from the first press of the
            // chord; interrupting them stops that once the chord forms.
            m_uiBehaviour.LeftMouseButtonBehaviour.Interrupt();
            m_uiBehaviour.MiddleMouseButtonBehaviour.Interrupt();
            m_uiBehaviour.RightMouseButtonBehaviour.Interrupt();
            return;
        }

        // Events inside the window are dropped completely: no behaviour receives them and nothing
        // is interrupted.
        if (m_timeSinceBothPressed.IsRunning && m_timeSinceBothPressed.Elapsed < s_BothButtonReleaseGracePeriod)
            return;

        switch (button)
        {
            case MouseButtons.Left:
                leftClickAction.Invoke(m_uiBehaviour.LeftMouseButtonBehaviour);
                m_uiBehaviour.MiddleMouseButtonBehaviour.Interrupt();
                m_uiBehaviour.RightMouseButtonBehaviour.Interrupt();
                m_uiBehaviour.BothMouseButtonBehaviour.Interrupt();
                break;
            case MouseButtons.Middle:
                middleClickAction.Invoke(m_uiBehaviour.MiddleMouseButtonBehaviour);
                m_uiBehaviour.LeftMouseButtonBehaviour.Interrupt();
                m_uiBehaviour.RightMouseButtonBehaviour.Interrupt();
                m_uiBehaviour.BothMouseButtonBehaviour.Interrupt();
                break;
            case MouseButtons.Right:
                rightClickAction.Invoke(m_uiBehaviour.RightMouseButtonBehaviour);
                m_uiBehaviour.LeftMouseButtonBehaviour.Interrupt();
                m_uiBehaviour.MiddleMouseButtonBehaviour.Interrupt();
                m_uiBehaviour.BothMouseButtonBehaviour.Interrupt();
                break;
            // Passes the active left-button behaviour, so move events with no button held go to
            // whichever left behaviour is current, including one pushed by Ctrl.
            case MouseButtons.None:
                // call 'no button pressed' behaviour
                noMouseButtonAction.Invoke(m_uiBehaviour.LeftMouseButtonBehaviour);
                break;
            // Extra buttons and combined flag values fall here and are ignored.
            default:
                break;
        }
    }
}
