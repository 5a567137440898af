/*
 * Gives one level of undo for cropping a point provider's data. The first removal while not
 * cropping snapshots the provider's current point source. Each removal then shrinks a working set
 * and pushes it back to the provider as the new source. StopCrop keeps the cropped result, while
 * AbortCrop puts the snapshot back. Each removal and each restore also clears the provider's
 * selection, and IsCropping raises a change notification only when its value actually flips.
 */
using PointsLib;
using PointsLib.Monitoring;
using System;
using UserInterfaceLibrary.MVVMComponents;
using System.Linq;
using System.Collections.Generic;

namespace UserInterfaceLibrary._3DViewer
{
    /// <summary>
    /// Provides single-level undo when cropping a point selection.
    /// </summary>
    public class PointProviderCropper<T>(I3DViewerSettablePointProvider<T> point_provider) : ViewModel(false) where T : IMonitorable
    {
        /// <summary>
        /// Throws ArgumentNullException for a null provider and ArgumentException when its
        /// PointSource or SelectedPoints is null; these are checked only here, at construction.
        /// </summary>
        private I3DViewerSettablePointProvider<T> m_PointProvider = point_provider == null ? throw new ArgumentNullException(nameof(point_provider)) :
                                                                                             point_provider.PointSource == null ? throw new ArgumentException(nameof(point_provider.PointSource)) :
                                                                                             point_provider.SelectedPoints == null ? throw new ArgumentException(nameof(point_provider.SelectedPoints)) : point_provider;


        /// <summary>
        /// Set when a crop starts and read by RestoreOriginalPoints; StopCrop leaves it in place
        /// until the next StartCrop overwrites it.
        /// </summary>
        private I3DPointSet<T> m_OriginalData = null;
        /// <summary>
        /// A hash set, so ExceptWith removes points by the equality of T.
        /// </summary>
        private HashSet<T> m_CroppingPoints = null;
        /// <summary>
        /// True when cropping is in progress, false otherwise.
        /// </summary>
        public bool IsCropping
        {
            get => m_IsCropping;
            private set
            {
                if (m_IsCropping != value)
                {
                    m_IsCropping = value;
                    notifyPropertyChanged(nameof(IsCropping));
                }
            }
        }
        private bool m_IsCropping = false;

        private void StartCrop()
        {
            if (IsCropping)
            {
                throw new InvalidOperationException("Already cropping");
            }
            // Keeps the source reference itself; removals replace the provider's PointSource with
            // new sets rather than editing this one.
            m_OriginalData = m_PointProvider.PointSource;
            m_CroppingPoints = new HashSet<T>(m_PointProvider.PointSource);
            IsCropping = true;
        }

        /// <summary>
        /// Stop cropping at the current state.
        /// </summary>
        public void StopCrop()
        {
            if (!IsCropping)
            {
                throw new InvalidOperationException("Cannot stop cropping: cropping not in progress.");
            }
            IsCropping = false;
        }

        /// <summary>
        /// Abort the crop, returning to the state before it began.
        /// </summary>
        public void AbortCrop()
        {
            if (!IsCropping)
            {
                throw new InvalidOperationException("Cannot stop cropping: cropping not in progress.");
            }
            // Must run before IsCropping is cleared, because RestoreOriginalPoints throws when not
            // cropping.
            RestoreOriginalPoints();
            IsCropping = false;
        }

        /// <summary>
        /// Remove the selected points (if any) from the point source.
        /// </summary>
        public void RemoveSelected()
        {
            // An empty selection does nothing and does not start a crop.
            if (m_PointProvider.SelectedPoints.Count > 0)
            {
                if (!IsCropping)
                {
                    StartCrop();
                }
                // Example: source {a,b,c,d} with selection {b,d} leaves {a,c}.
                m_CroppingPoints.ExceptWith(m_PointProvider.SelectedPoints);
                m_PointProvider.PointSource = m_CroppingPoints.AsI3DPointSet();
                m_PointProvider.SelectedPoints = Enumerable.Empty<T>().AsI3DPointSet();
            }
        }

        /// <summary>
        /// Remove the points that are <b>not</b> selected from the point source.
        /// </summary>
        public void KeepOnlySelected()
        {
            if (m_PointProvider.SelectedPoints.Count > 0)
            {
                if (!IsCropping)
                {
                    StartCrop();
                }
                // The selection is taken as is, not intersected with the current source; for
                // example, source {a,b,c} with selection {b} becomes {b}.
                m_CroppingPoints = new HashSet<T>(m_PointProvider.SelectedPoints);
                m_PointProvider.PointSource = m_CroppingPoints.AsI3DPointSet();
                m_PointProvider.SelectedPoints = Enumerable.Empty<T>().AsI3DPointSet();
            }
        }

        private void RestoreOriginalPoints()
        {
            if (!IsCropping)
            {
                throw new InvalidOperationException("Not cropping");
            }
            m_PointProvider.PointSource = m_OriginalData.AsI3DPointSet();
            // Resets the working set to the snapshot so that it matches the restored source.
            m_CroppingPoints = new HashSet<T>(m_OriginalData);
            m_PointProvider.SelectedPoints = Enumerable.Empty<T>().AsI3DPointSet();
        }
    }
}
