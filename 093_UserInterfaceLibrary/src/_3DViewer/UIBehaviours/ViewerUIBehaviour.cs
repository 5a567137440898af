/*
 * Keeps every mouse behaviour registered for the viewer and decides which one is active for each
 * button through a stack of state ids. Each button has a dictionary keyed by Guid: Guid.Empty
 * holds the default behaviour, and each Add…Modified call stores another under a new id.
 * PushModifiedState and RemoveModifiedState change the stack, and the button getters return the
 * behaviour for the topmost id that the button's dictionary knows, falling back to the default.
 * Null assignments are replaced by no-op behaviours, so the getters never return null to
 * UIHandlerAdapter.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using PointsLib;
using UserInterfaceLibrary.Graphics;

namespace UserInterfaceLibrary._3DViewer.UIBehaviours;

/// <summary>
/// A class that represents the supported UI behaviours for a Viewer.
/// </summary>
public class ViewerUIBehaviour : IViewerUIBehaviour, IDisposable
{
    /// <inheritdoc/>
    public IMouseButtonBehaviour LeftMouseButtonBehaviour
    {
        // Resolves through the state stack, so while a Ctrl state is pushed this returns the
        // modified left behaviour instead of the default.
        get => getMouseBehaviourWithDefaultFallBack(m_LeftMouseBehaviours);
        set
        {
            // Only the default entry is replaced; the outgoing behaviour is interrupted and
            // disposed first so that a drag in progress is ended. Modified entries are untouched,
            // so while a modified state is active the new default does not show until that state
            // is removed.
            m_LeftMouseBehaviours[Guid.Empty].Interrupt();
            m_LeftMouseBehaviours[Guid.Empty].Dispose();
            m_LeftMouseBehaviours[Guid.Empty] = value ?? new NoBehaviourMouseBehaviour();
        }
    }

    /// <inheritdoc/>
    public IMouseButtonBehaviour MiddleMouseButtonBehaviour
    {
        get => getMouseBehaviourWithDefaultFallBack(m_MiddleMouseBehaviours);
        set
        {
            m_MiddleMouseBehaviours[Guid.Empty].Interrupt();
            m_MiddleMouseBehaviours[Guid.Empty].Dispose();
            m_MiddleMouseBehaviours[Guid.Empty] = value ?? new NoBehaviourMouseBehaviour();
        }
    }

    /// <inheritdoc/>
    public IMouseButtonBehaviour RightMouseButtonBehaviour
    {
        get => getMouseBehaviourWithDefaultFallBack(m_RightMouseBehaviours);
        set
        {
            m_RightMouseBehaviours[Guid.Empty].Interrupt();
            m_RightMouseBehaviours[Guid.Empty].Dispose();
            m_RightMouseBehaviours[Guid.Empty] = value ?? new NoBehaviourMouseBehaviour();
        }
    }

    /// <inheritdoc/>
    public IMouseButtonBehaviour BothMouseButtonBehaviour
    {
        get => getMouseBehaviourWithDefaultFallBack(m_BothMouseBehaviours);
        set
        {
            m_BothMouseBehaviours[Guid.Empty].Interrupt();
            m_BothMouseBehaviours[Guid.Empty].Dispose();
            m_BothMouseBehaviours[Guid.Empty] = value ?? new NoBehaviourMouseBehaviour();
        }
    }

    /// <inheritdoc/>
    public IScrollWheelBehaviour ScrollWheelBehaviour
    {
        get => m_ScrollWheelBehaviour;
        set
        {
            m_ScrollWheelBehaviour = value ?? new NoScrollWheelBehaviour();
        }
    }

    /// <inheritdoc/>
    public IKeyboardBehaviour KeyboardBehaviour
    {
        get => m_KeyboardBehaviour;
        set
        {
            m_KeyboardBehaviour = value ?? new NoBehaviourKeyboardBehaviour();
        }
    }

    /// <summary>
    /// Top is the active state. Guid.Empty is always at the bottom: the constructor pushes it,
    /// PushModifiedState never pushes it and RemoveModifiedState never removes it, which guarantees
    /// the getter lookup finds a key.
    /// </summary>
    private Stack<Guid> m_StateStack;
    private IKeyboardBehaviour m_KeyboardBehaviour;
    private IScrollWheelBehaviour m_ScrollWheelBehaviour;
    private Dictionary<Guid, IMouseButtonBehaviour> m_LeftMouseBehaviours;
    private Dictionary<Guid, IMouseButtonBehaviour> m_MiddleMouseBehaviours;
    private Dictionary<Guid, IMouseButtonBehaviour> m_RightMouseBehaviours;
    private Dictionary<Guid, IMouseButtonBehaviour> m_BothMouseBehaviours;

    /// <summary>
    /// Initialises a new instance of the <see cref="ViewerUIBehaviour"/> class.
    /// </summary>
    public ViewerUIBehaviour()
    {
        m_StateStack = new Stack<Guid>();
        m_StateStack.Push(Guid.Empty);

        m_LeftMouseBehaviours = new Dictionary<Guid, IMouseButtonBehaviour>
        {
            { Guid.Empty, new NoBehaviourMouseBehaviour() },
        };
        m_MiddleMouseBehaviours = new Dictionary<Guid, IMouseButtonBehaviour>
        {
            { Guid.Empty, new NoBehaviourMouseBehaviour() },
        };
        m_RightMouseBehaviours = new Dictionary<Guid, IMouseButtonBehaviour>
        {
            { Guid.Empty, new NoBehaviourMouseBehaviour() },
        };
        m_BothMouseBehaviours = new Dictionary<Guid, IMouseButtonBehaviour>
        {
            { Guid.Empty, new NoBehaviourMouseBehaviour() },
        };

        m_KeyboardBehaviour = new NoBehaviourKeyboardBehaviour();
        m_ScrollWheelBehaviour = new NoScrollWheelBehaviour();
    }

    /// <inheritdoc/>
    public Guid AddModifiedLeftMouseButtonBehaviour(IMouseButtonBehaviour modifiedBehaviour)
    {
        if (modifiedBehaviour == null)
        {
            throw new ArgumentNullException(nameof(modifiedBehaviour));
        }

        // A fresh Guid per call keeps Add from colliding with an existing key; the caller needs
        // the returned id for PushModifiedState and RemoveModifiedState.
        var id = Guid.NewGuid();
        m_LeftMouseBehaviours.Add(id, modifiedBehaviour);

        return id;
    }

    /// <inheritdoc/>
    public Guid AddModifiedMiddleMouseButtonBehaviour(IMouseButtonBehaviour modifiedBehaviour)
    {
        if (modifiedBehaviour == null)
        {
            throw new ArgumentNullException(nameof(modifiedBehaviour));
        }

        var id = Guid.NewGuid();
        m_MiddleMouseBehaviours.Add(id, modifiedBehaviour);

        return id;
    }

    /// <inheritdoc/>
    public Guid AddModifiedRightMouseButtonBehaviour(IMouseButtonBehaviour modifiedBehaviour)
    {
        if (modifiedBehaviour == null)
        {
            throw new ArgumentNullException(nameof(modifiedBehaviour));
        }

        var id = Guid.NewGuid();
        m_RightMouseBehaviours.Add(id, modifiedBehaviour);

        return id;
    }

    /// <inheritdoc/>
    public Guid AddModifiedBothMouseButtonBehaviour(IMouseButtonBehaviour modifiedBehaviour)
    {
        if (modifiedBehaviour == null)
        {
            throw new ArgumentNullException(nameof(modifiedBehaviour));
        }

        var id = Guid.NewGuid();
        m_BothMouseBehaviours.Add(id, modifiedBehaviour);

        return id;
    }

    /// <inheritdoc/>
    public void PaintAll2D(IGraphics context)
    {
        // Paints only the active behaviour of each button, in the order left, middle, right, both,
        // so a later one draws over an earlier one.
        var width = context.Width;
        var height = context.Height;
        LeftMouseButtonBehaviour.Paint2D(context, width, height);
        MiddleMouseButtonBehaviour.Paint2D(context, width, height);
        RightMouseButtonBehaviour.Paint2D(context, width, height);
        BothMouseButtonBehaviour.Paint2D(context, width, height);
    }

    /// <inheritdoc/>
    public void PushModifiedState(Guid state)
    {
        // Skips a push when the id is already on top, which absorbs repeated key-down events; the
        // same id lower in the stack can still be pushed again.
        if (m_StateStack.Peek() != state && state != Guid.Empty)
        {
            m_StateStack.Push(state);
        }
    }

    /// <inheritdoc/>
    public void RemoveModifiedState(Guid state)
    {
        if (state == Guid.Empty)
        {
            return;
        }

        // Splits the stack into entries to keep (key true) and occurrences of state (key false).
        // The keep group always exists because Guid.Empty is never equal to state here.
        var grouped = m_StateStack.GroupBy(gid => gid != state).ToList();
        // A Stack enumerates from top to bottom, and building a Stack from a sequence pushes in
        // sequence order; reversing first puts the old top back on top. For example, [A, B, Empty]
        // without A becomes [B, Empty], not [Empty, B].
        m_StateStack = new Stack<Guid>(grouped.Single(grp => grp.Key).Reverse());

        // Null when state was not on the stack; then nothing is interrupted.
        var notByThisState = grouped.SingleOrDefault(grp => !grp.Key);
        notByThisState?.Iterate(gid =>
        {
            // Interrupts only the behaviours registered under the removed id, so a drag begun
            // under that state stops as the buttons fall back to other behaviours.
            if (m_LeftMouseBehaviours.ContainsKey(state))
            {
                m_LeftMouseBehaviours[state].Interrupt();
            }
            if (m_MiddleMouseBehaviours.ContainsKey(state))
            {
                m_MiddleMouseBehaviours[state].Interrupt();
            }
            if (m_RightMouseBehaviours.ContainsKey(state))
            {
                m_RightMouseBehaviours[state].Interrupt();
            }
            if (m_BothMouseBehaviours.ContainsKey(state))
            {
                m_BothMouseBehaviours[state].Interrupt();
            }
        });
    }

    private IMouseButtonBehaviour getMouseBehaviourWithDefaultFallBack(IDictionary<Guid, IMouseButtonBehaviour> dict)
    {
        // First walks the stack from the top. For example, with stack [ctrlId, Empty] and ctrlId
        // only in the left dictionary, the left getter returns the Ctrl behaviour and the other
        // buttons return their defaults.
        return dict[m_StateStack.First(guid => dict.ContainsKey(guid))];
    }

    private void DisposeMouseBehaviours(Dictionary<Guid, IMouseButtonBehaviour> mouseBehaviours)
    {
        foreach (var behaviour in mouseBehaviours)
        {
            behaviour.Value.Dispose();
        }
    }

    private bool disposedValue = false;

    protected virtual void Dispose(bool disposing)
    {
        if (!disposedValue)
        {
            if (disposing)
            {
                // Disposes every registered mouse behaviour, defaults and modified ones alike; the
                // keyboard and scroll behaviours are not disposed here.
                DisposeMouseBehaviours(m_LeftMouseBehaviours);
                DisposeMouseBehaviours(m_MiddleMouseBehaviours);
                DisposeMouseBehaviours(m_RightMouseBehaviours);
                DisposeMouseBehaviours(m_BothMouseBehaviours);
            }

            disposedValue = true;
        }
    }

    public void Dispose()
    {
        this.Dispose(true);
        GC.SuppressFinalize(this);
    }
}
