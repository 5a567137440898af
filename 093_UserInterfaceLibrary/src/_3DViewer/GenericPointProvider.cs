using System;
using System.Linq;
using UserInterfaceLibrary.MVVMComponents;
using PointsLib;

using Utilities;

using System.Windows.Controls;
using PointsLib.Rendering;

namespace UserInterfaceLibrary._3DViewer
{
    /// <summary>
    /// Intended to be a helper class to wrap up instances of I3DPointSet into an instance of I3DViewerPointProvider
    /// (the I3DViewerPointProvider is the requirement to be able to view the points in a 3D point viewer)
    /// This implementation does not have any selection actions attached to it, so is purely a read-only
    /// wrapper around an I3DPointSet
    /// </summary>
    /// <typeparam name="T"></typeparam>
    internal class GenericPointProvider<T> : ViewModel, I3DViewerSettablePointProvider<T>
        where T : IColourable3DPoint
    {
        #region Privates

        /// <summary>
        /// One shared empty set per T, returned whenever a field is null, so readers never get
        /// null.
        /// </summary>
        private static readonly I3DPointSet<T> s_Empty =
            Enumerable.Empty<T>().AsI3DPointSet();

        private I3DPointSet<T> _points;

        private I3DPointSet<T> _selected_points;

        #endregion
        #region Interface Implementations

        /// <summary>
        /// The points that this point provider wraps around
        /// </summary>
        public I3DPointSet<T> PointSource
        {
            get => _points ?? s_Empty;
            set
            {
                // A null value may be stored; the getter then reports the empty set.
                _points = value;
                notifyPropertyChanged(nameof(PointSource));
            }
        }

        /// <summary>
        /// Any points that are selected from the viewer get returned here
        /// </summary>
        public I3DPointSet<T> SelectedPoints
        {
            get => _selected_points ?? s_Empty;
            set
            {
                _selected_points = value;
                notifyPropertyChanged(nameof(SelectedPoints));
            }
        }

        /// <summary>
        /// Plain auto-properties: setting a selector raises no change notification.
        /// </summary>
        public PolygonalSelector PolygonSelector { get; set; }

        public PlanarSelector PlaneSelector { get; set; }


        #endregion
        #region Construction

        /// <summary>
        /// Constructor intended to be used only by the GenericPointProviderFactory
        /// class, the class itself being internal.
        /// </summary>
        public GenericPointProvider(I3DPointSet<T> points) : base(false)
        {
            // The points are stored as given and may be null, in which case PointSource reads as
            // empty. No change notification is raised here.
            _points = points;
        }

        #endregion

        #region I3DViewerPointProvider<T>

        public void ClearSelection()
        {
            // Going through the setter raises the SelectedPoints change, and the stored null reads
            // back as the empty set. No selection action is involved in this class.
            SelectedPoints = null;
        }

        #endregion
    }

    /// <summary>
    /// The overloads without points start from a new empty set. The selection-action overloads
    /// throw when either argument is null.
    /// </summary>
    public static class GenericPointProviderFactory
    {
        /// <summary>
        /// Creates an I3DViewerSettablePointProvider with no selection action.
        /// This should be the default for any 3D point viewer client that doesn't
        /// want to be notified when points are selected or not.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="points">The points to view</param>
        /// <returns>I3DViewerSettablePointProvider</returns>
        public static I3DViewerSettablePointProvider<T> CreateGenericPointProvider<T>(I3DPointSet<T> points)
            where T : IColourable3DPoint 
        {
            return new GenericPointProvider<T>(points);
        }

        /// <summary>
        /// Creates an I3DViewerSettablePointProvider with no selection action.
        /// This should be the default for any 3D point viewer client that doesn't
        /// want to be notified when points are selected or not.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <returns>I3DViewerSettablePointProvider</returns>
        public static I3DViewerSettablePointProvider<T> CreateGenericPointProvider<T>()
            where T : IColourable3DPoint
        {
            return new GenericPointProvider<T>(Enumerable.Empty<T>().AsI3DPointSet());
        }

        /// <summary>
        /// Creates an I3DViewerSettablePointProvider with seleciton action.
        /// The selection action will be called upon being notified by the
        /// 3D Viewer control that a change to the selected set of data has changed.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="points">The points to view</param>
        /// <param name="selection_action">The selection action to peform to notify an interested party of newly selected points</param>
        /// <returns></returns>
        public static I3DViewerSettablePointProvider<T> CreateGenericPointProviderWithSelectionAction<T>(
            I3DPointSet<T> points,
            Action<I3DPointSet<T>> selection_action) where T : IColourable3DPoint
        {
            return new GenericPointProviderWithSelectionAction<T>(points, selection_action);
        }

        /// <summary>
        /// Creates an I3DViewerSettablePointProvider with seleciton action.
        /// The selection action will be called upon being notified by the
        /// 3D Viewer control that a change to the selected set of data has changed.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="selection_action">The selection action to peform to notify an interested party of newly selected points</param>
        /// <returns></returns>
        public static I3DViewerSettablePointProvider<T> CreateGenericPointProviderWithSelectionAction<T>(
            Action<I3DPointSet<T>> selection_action) where T : IColourable3DPoint
        {
            return new GenericPointProviderWithSelectionAction<T>(
                Enumerable.Empty<T>().AsI3DPointSet(), selection_action);
        }
    }
}
