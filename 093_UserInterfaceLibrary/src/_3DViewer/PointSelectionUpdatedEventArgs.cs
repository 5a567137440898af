using System.Collections.Generic;
using PointsLib;

namespace UserInterfaceLibrary._3DViewer
{
    /// <summary>
    /// Event arguments for the <see cref="Viewer3DViewModel.SelectionUpdated"/> event.
    /// </summary>
    public class PointSelectionUpdatedEventArgs
    {
        /// <summary>
        /// Get the selected points.
        /// </summary>
        public List<I3DCoordinate> SelectedPoints { get; }

        /// <summary>
        /// Construct an instance for the given selected points.
        /// </summary>
        /// <param name="selectedPoints">The selected points.</param>
        public PointSelectionUpdatedEventArgs(List<I3DCoordinate> selectedPoints)
        {
            // The list is stored as passed, not copied, and it is not checked for null.
            SelectedPoints = selectedPoints;
        }
    }
}
