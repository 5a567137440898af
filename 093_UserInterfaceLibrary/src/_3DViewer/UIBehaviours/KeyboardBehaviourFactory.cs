using UserInterfaceLibrary.Graphics;

namespace UserInterfaceLibrary._3DViewer.UIBehaviours
{
    /// <summary>
    /// Creates keyboard input behaviours to attach to a viewer element...
    /// </summary>
    public static class KeyboardBehaviourFactory
    {
        /// <summary>
        /// Creates a standard keyboard behaviour...
        /// </summary>
        /// <returns></returns>
        public static IKeyboardBehaviour CreateStandardKeyboardBehaviourWithMoveDistance(IViewable<I3DViewerViewModel> view, double move_distance)
        {
            // The move distance sets how far each key press moves the view.
            return new StandardKeyboardBehaviour(view, move_distance);
        }

        /// <summary>
        /// Creates a standard keyboard behaviour...
        /// </summary>
        /// <returns></returns>
        public static IKeyboardBehaviour CreateStandardKeyboardBehaviour(IViewable<I3DViewerViewModel> view)
        {
            // Uses the behaviour's own default move distance.
            return new StandardKeyboardBehaviour(view);
        }

        /// <summary>
        /// Creates a keyboard behaviour that does nothing...
        /// </summary>
        /// <returns></returns>
        public static IKeyboardBehaviour CreateNoKeyboardBehaviour()
        {
            // Use where keys must be ignored but a behaviour object is still required.
            return new NoBehaviourKeyboardBehaviour();
        }
    }
}
