/*
 * Base for layers drawn in the 3D viewer. It holds a layer's name, visibility, selection switch,
 * extent and colourise state, and raises ViewLayerChanged when a layer changes. Unless a derived
 * layer overrides them, its drawing and selection members throw NotImplementedException;
 * SetSelectedPointsColour and UpdateBehaviour do nothing instead. Derived layers rebuild their
 * graphics buffers only when the shared m_RefreshBuffers flag is set. They call Refresh to run
 * their update behaviour, which a private visitor routes back into UpdateBehaviour.
 */
using System;
using System.Collections.Generic;
using PointsLib;
using UserInterfaceLibrary.Graphics;
using UserInterfaceLibrary.MVVMComponents;
using MathsLib;
using System.Drawing;
using System.Linq.Expressions;

namespace UserInterfaceLibrary._3DViewer.Layers
{
    public abstract class BasicViewLayer : ViewModel
    {
        /// <summary>
        /// A Class which handles view layer updates.
        /// Note this is closely linked to the behaviour used in the
        /// layers Refresh() method
        /// </summary>
        private class LayerRefreshBehaviourVisitor : ILayerUpdateBehaviourVisitor
        {
            private BasicViewLayer m_baseViewerLayer;

            public LayerRefreshBehaviourVisitor(BasicViewLayer layer)
            {
                m_baseViewerLayer = layer;
            }

            /// <summary>
            /// All three Visit overloads forward the same way, so the layer's reaction is decided
            /// by its UpdateBehaviour override, which receives the behaviour object itself.
            /// </summary>
            public void Visit(NoRefreshOnUpdate behaviour)
            {
                m_baseViewerLayer.UpdateBehaviour(behaviour);
            }

            public void Visit(RetainSelectionOnUpdate behaviour)
            {
                m_baseViewerLayer.UpdateBehaviour(behaviour);
            }

            public void Visit(ClearSelectionOnUpdate behaviour)
            {
                m_baseViewerLayer.UpdateBehaviour(behaviour);
            }
        }

        // uses a specified refreshing behaviour, but defaults to clear selection
        protected BasicViewLayer(string layerName, ILayerUpdateBehaviour updateBehaviour) : base(false)
        {
            LayerName = layerName ?? throw new ArgumentNullException(nameof(LayerName));
            m_layerRefresher = new LayerRefreshBehaviourVisitor(this);
            // Derived constructors that pass default (null) here, such as the plane layer, end up
            // with ClearSelectionOnUpdate.
            m_layerUpdateBehaviour = updateBehaviour ?? new ClearSelectionOnUpdate();
            // m_isVisible starts false, so this assignment always passes the change test and calls
            // the virtual VisibilityChanged before the derived constructor body runs; overrides
            // must cope with that, and the base version would throw.
            IsVisible = true;
            IsSelectionEnabled = true;
        }

        /// <summary>
        /// Raised with empty args by NotifyViewLayerChanged; IsVisible changes raise it,
        /// IsSelectionEnabled changes do not.
        /// </summary>
        public event ViewLayerChangedEventHandler? ViewLayerChanged;

        private readonly ILayerUpdateBehaviourVisitor m_layerRefresher;

        private readonly ILayerUpdateBehaviour m_layerUpdateBehaviour;

        /// <summary>
        /// Starts true so the first Paint of a derived layer builds its buffers; derived setters
        /// set it when geometry changes, and their Paint clears it after rebuilding.
        /// </summary>
        protected bool m_RefreshBuffers = true;

        private bool m_isVisible;

        private bool m_isSelectionEnabled;
        /// <summary>
        /// When true, derived Paint methods draw with m_ColouriseColour instead of their default
        /// line colour.
        /// </summary>
        protected bool m_IsColourised;
        protected System.Drawing.Color m_ColouriseColour;

        public string LayerName { get; }

        public bool IsVisible
        {
            get
            {
                return m_isVisible;
            }

            set
            {
                if (value != m_isVisible)
                {
                    m_isVisible = value;
                    notifyPropertyChanged(() => IsVisible);
                    NotifyViewLayerChanged();
                    VisibilityChanged();
                }
            }
        }

        public virtual bool IsSelectionEnabled
        {
            get
            {
                return m_isSelectionEnabled;
            }

            set
            {
                // Unlike IsVisible, this setter notifies on every assignment, even when the value
                // is unchanged, and does not raise ViewLayerChanged.
                m_isSelectionEnabled = value;
                notifyPropertyChanged("IsSelectionEnabled");
            }
        }

        public I3DExtent Extent { get; protected set; } = Extent3D.Zero;

        public virtual void Paint(IGraphics context)
        {
            throw new NotImplementedException();
        }

        public virtual void UpdateSelectionFromPlanarBounds(PlanarSelector theSelection)
        {
            throw new NotImplementedException();
        }

        public virtual bool TryUpdateSelectionUsingSpecificPoint(I3DCoordinate point, bool maintainCurrentSelection, out List<I3DCoordinate> selectedPoints)
        {
            throw new NotImplementedException();
        }

        public virtual List<I3DCoordinate> UpdateSelectionFromPoint(Vector3d a, Vector3d n, bool maintainCurrentSelection)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Layers that draw a selection override this to colour it; others ignore it.
        /// </summary>
        public virtual void SetSelectedPointsColour(byte alpha, byte red, byte green, byte blue)
        {
        }

        public virtual void ClearSelectedPoints()
        {
            throw new NotImplementedException();
        }

        public virtual List<I3DCoordinate> UpdateSelectionFromPolygonalSelectorWithReturn(PolygonalSelector poly)
        {
            throw new NotImplementedException();
        }

        public virtual void UpdateSelectionFromPolygonalSelector(PolygonalSelector poly)
        {
            throw new NotImplementedException();
        }

        public virtual List<I3DCoordinate> GetSelectionFromPolygonSelector(PolygonalSelector poly)
        {
            throw new NotImplementedException();
        }

        public virtual void UpdateSelectionFromXYBounds(I2DCoordinate topLeft, I2DCoordinate bottomRight)
        {
            throw new NotImplementedException();
        }

        public virtual void SingleSelectionFromXY(I2DCoordinate point)
        {
            throw new NotImplementedException();
        }

        public virtual void PolygonSelectionFromXYPoints(IEnumerable<I2DCoordinate> vertices)
        {
            throw new NotImplementedException();
        }

        public virtual Vector3d GetLineIntersectionPoint(Vector3d a, Vector3d n)
        {
            throw new NotImplementedException();
        }

        protected virtual void VisibilityChanged()
        {
            throw new NotImplementedException();
        }

        protected virtual void UpdateBehaviour(ILayerUpdateBehaviour behaviour)
        {
            //no default implementation
        }

        protected void Refresh()
        {
            // The behaviour's Accept picks the matching Visit overload on the visitor, which calls
            // UpdateBehaviour on this layer with that behaviour.
            m_layerUpdateBehaviour.Accept(m_layerRefresher);
        }

        protected void NotifyViewLayerChanged()
        {
            ViewLayerChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Derived overrides mark their buffers for disposal and set m_RefreshBuffers so the next
        /// Paint rebuilds them; the base throws.
        /// </summary>
        protected virtual void DisposeBuffers()
        {
            throw new NotImplementedException();
        }
    }
}
