/*
 * Bundles the input behaviours of a viewer: one mouse behaviour for each button and one for both
 * together, plus keyboard and scroll wheel, each replaceable through a setter. Modified behaviours
 * are registered per button and identified by the Guid that comes back. PaintAll2D takes a
 * graphics context for drawing the overlays.
 */
using UserInterfaceLibrary.Graphics;
using System;

namespace UserInterfaceLibrary._3DViewer.UIBehaviours
{
    public interface IViewerUIBehaviour: IDisposable
    {
        public IMouseButtonBehaviour LeftMouseButtonBehaviour { get; set; }
        public IMouseButtonBehaviour MiddleMouseButtonBehaviour { get; set; }
        public IMouseButtonBehaviour RightMouseButtonBehaviour { get; set; }
        public IMouseButtonBehaviour BothMouseButtonBehaviour { get; set; }
        public IKeyboardBehaviour KeyboardBehaviour { get; set; }
        public IScrollWheelBehaviour ScrollWheelBehaviour { get; set; }
        /// <summary>
        /// Each Add call returns a Guid naming the registered behaviour. Keep it, because
        /// PushModifiedState and RemoveModifiedState take that Guid.
        /// </summary>
        public Guid AddModifiedLeftMouseButtonBehaviour(IMouseButtonBehaviour modified_behaviour);
        public Guid AddModifiedMiddleMouseButtonBehaviour(IMouseButtonBehaviour modified_behaviour);
        public Guid AddModifiedRightMouseButtonBehaviour(IMouseButtonBehaviour modified_behaviour);
        public Guid AddModifiedBothMouseButtonBehaviour(IMouseButtonBehaviour modified_behaviour);
        public void PaintAll2D(IGraphics context);
        public void PushModifiedState(Guid state);
        public void RemoveModifiedState(Guid state);
    }
}
