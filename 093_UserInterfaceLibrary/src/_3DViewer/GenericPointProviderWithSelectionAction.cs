using System;
using System.Linq;
using UserInterfaceLibrary.MVVMComponents;
using PointsLib;

using Utilities;

using PointsLib.Rendering;

namespace UserInterfaceLibrary._3DViewer
{
    /// <summary>
    /// Intended to be an internal helper class to wrap up instances of I3DPointSet into 
    /// an instance of I3DViewerPointProvider. (the I3DViewerPointProvider is the 
    /// requirement to be able to view the points in a 3D point viewer)
    /// This implementation has a selection action attached to it, so when notifyed of
    /// selection action, it'll invoke whatever function was provided to it at construction
    /// </summary>
    /// <typeparam name="T"></typeparam>
    internal class GenericPointProviderWithSelectionAction<T> : ViewModel, I3DViewerSettablePointProvider<T>
        where T : IColourable3DPoint
    {

        #region Construction
        /// <summary>
        /// Intended to be constructed only with the
        /// associated static factory funct
        /// </summary>
        /// <param name="points"></param>
        /// <param name="point_selection_action"></param>
        /// <exception cref="ArgumentNullException"></exception>
        public GenericPointProviderWithSelectionAction(
            I3DPointSet<T> points,
            Action<I3DPointSet<T>> point_selection_action) : base(false)
        {
            if (points is null)
            {
                throw new ArgumentNullException(nameof(points));
            }
            if (point_selection_action is null)
            {
                throw new ArgumentNullException(nameof(point_selection_action));
            }
            _points = points;
            // The field is written, not the property, so the action, still unassigned at this
            // point, is not invoked during construction.
            _selected_points = Enumerable.Empty<T>().AsI3DPointSet();
            _selection_action = point_selection_action;
        }


        #endregion
        #region Interface Implementations

        /// <summary>
        /// The points that this point provider wraps around
        /// </summary>
        public I3DPointSet<T> PointSource 
        {
            get => _points; 
            set 
            {
                // Unlike the constructor, this does no null check; a null stored here is returned
                // as it is.
                _points = value;
                notifyPropertyChanged(nameof(PointSource));
            }
        }

        /// <summary>
        /// Any points that are selected from the viewer get returned here
        /// </summary>
        public I3DPointSet<T> SelectedPoints
        {
            get => _selected_points;
            set
            {
                // Every assignment, including null or the same set, invokes the action before the
                // change notification. If the action throws, the new value is already stored and
                // no notification is raised.
                _selected_points = value;
                _selection_action(_selected_points);
                notifyPropertyChanged(nameof(SelectedPoints));
            }
        }

        public PolygonalSelector PolygonSelector { get; set; }

        public PlanarSelector PlaneSelector { get; set; }

        #endregion

        #region I3DViewerPointProvider<T>
        /// <summary>
        /// Goes through SelectedPoints, so the action is called and the change is notified.
        /// </summary>
        public void ClearSelection()
        {
            SelectedPoints = Enumerable.Empty<T>().AsI3DPointSet();
        }
        #endregion

        #region Privates
        private I3DPointSet<T> _points;
        private I3DPointSet<T> _selected_points;
        private Action<I3DPointSet<T>> _selection_action;
        #endregion
    }
}
