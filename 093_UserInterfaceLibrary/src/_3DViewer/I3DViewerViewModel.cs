/*
 * Describes what a 3D point viewer draws: point layers, bounding-box boundaries and floors, a
 * total point count, point sizes, and the current boundary's points and colour. UIBehaviour
 * bundles the mouse, keyboard and scroll handling for the view.
 */
using PointsLib;
using PointsLib.Rendering;
using System.Collections.Generic;
using UserInterfaceLibrary.Graphics;
using UserInterfaceLibrary._3DViewer.UIBehaviours;

namespace UserInterfaceLibrary._3DViewer
{
    public interface I3DViewerViewModel : IViewModel
    {
        IViewerUIBehaviour UIBehaviour { get; }
        IEnumerable<IPointViewLayer> Layers { get; }

        IEnumerable<IBoundingBoxViewLayer> Boundaries { get; }
        IEnumerable<IViewLayer> Floors { get; }

        long TotalPointCount { get; }

        /// <summary>
        /// PointSize is settable, while SelectedPointSize is read-only.
        /// </summary>
        float PointSize { get; set; }
        float SelectedPointSize { get; }

        I3DPointSet<IColourable3DPoint> CurrentBoundaryPoints { get; }

        System.Drawing.Color CurrentBoundaryColour { get; }

        /// <summary>
        /// The bounding box's Z limits are exposed as floats.
        /// </summary>
        float BoundingBoxMinZ { get; }

        float BoundingBoxMaxZ { get; }

    }
}
