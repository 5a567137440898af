// Stand-in for Caliburn.Micro 3.x screens and conductors: ViewAware, Screen with the synchronous
// initialize/activate/deactivate/close lifecycle, and Conductor<T> with one or a collection of
// active items.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace Caliburn.Micro
{
    public interface IHaveDisplayName
    {
        string DisplayName { get; set; }
    }

    public interface IActivate
    {
        bool IsActive { get; }

        void Activate();

        event EventHandler<ActivationEventArgs> Activated;
    }

    /// <summary>
    /// Caliburn.Micro's IDeactivate also has an AttemptingDeactivation event, raised before
    /// IsActive turns false; this stub has none.
    /// </summary>
    public interface IDeactivate
    {
        void Deactivate(bool close);

        event EventHandler<DeactivationEventArgs> Deactivated;
    }

    public interface IGuardClose
    {
        void CanClose(Action<bool> callback);
    }

    public interface IClose
    {
        void TryClose(bool? dialogResult = null);
    }

    public interface IChild
    {
        object Parent { get; set; }
    }

    public interface IViewAware
    {
        void AttachView(object view, object context = null);

        object GetView(object context = null);
    }

    public interface IScreen : IHaveDisplayName, IActivate, IDeactivate, IGuardClose, IClose, INotifyPropertyChangedEx
    {
    }

    public interface IConductor
    {
        void ActivateItem(object item);

        void DeactivateItem(object item, bool close);
    }

    public class ActivationEventArgs : EventArgs
    {
        public bool WasInitialized { get; set; }
    }

    public class DeactivationEventArgs : EventArgs
    {
        public bool WasClosed { get; set; }
    }

    public class ViewAware : PropertyChangedBase, IViewAware
    {
        private readonly Dictionary<object, object> _views = new Dictionary<object, object>();

        public static readonly object DefaultContext = new object();

        public virtual void AttachView(object view, object context = null)
        {
            _views[context ?? DefaultContext] = view;
            if (view is FrameworkElement element)
            {
                element.Loaded += (sender, args) => OnViewLoaded(view);
            }

            OnViewAttached(view, context);
        }

        /// <summary>
        /// The view attached for the context, or null.
        /// </summary>
        public virtual object GetView(object context = null)
        {
            return _views.TryGetValue(context ?? DefaultContext, out var view) ? view : null;
        }

        protected virtual void OnViewAttached(object view, object context)
        {
        }

        protected virtual void OnViewLoaded(object view)
        {
        }
    }

    public class Screen : ViewAware, IScreen, IChild
    {
        private string _displayName;
        private bool _isActive;
        private bool _isInitialized;

        public Screen()
        {
            _displayName = GetType().FullName;
        }

        public event EventHandler<ActivationEventArgs> Activated;

        public event EventHandler<DeactivationEventArgs> Deactivated;

        public virtual object Parent { get; set; }

        public virtual string DisplayName
        {
            get { return _displayName; }
            set { Set(ref _displayName, value); }
        }

        public bool IsActive
        {
            get { return _isActive; }
            private set { Set(ref _isActive, value); }
        }

        public bool IsInitialized
        {
            get { return _isInitialized; }
            private set { Set(ref _isInitialized, value); }
        }

        void IActivate.Activate()
        {
            if (IsActive)
            {
                return;
            }

            var initialized = false;
            if (!IsInitialized)
            {
                IsInitialized = initialized = true;
                OnInitialize();
            }

            IsActive = true;
            OnActivate();
            Activated?.Invoke(this, new ActivationEventArgs { WasInitialized = initialized });
        }

        void IDeactivate.Deactivate(bool close)
        {
            // On close, Caliburn.Micro's Screen also clears its attached views, so GetView then
            // gives null; this stub keeps them.
            if (IsActive || (IsInitialized && close))
            {
                IsActive = false;
                OnDeactivate(close);
                Deactivated?.Invoke(this, new DeactivationEventArgs { WasClosed = close });
            }
        }

        protected virtual void OnInitialize()
        {
        }

        protected virtual void OnActivate()
        {
        }

        protected virtual void OnDeactivate(bool close)
        {
        }

        public virtual void CanClose(Action<bool> callback)
        {
            callback(true);
        }

        /// <summary>
        /// Closes the screen: its conductor deactivates and removes it, or the window showing it
        /// closes (a dialog with the result).
        /// </summary>
        public virtual void TryClose(bool? dialogResult = null)
        {
            if (Parent is IConductor conductor)
            {
                conductor.DeactivateItem(this, true);
                return;
            }

            // Only the default context's view is looked at here, and only a Window; Caliburn.Micro
            // tries each attached view and also closes one with an IsOpen property, such as a
            // Popup.
            if (GetView() is Window window)
            {
                if (dialogResult.HasValue && window.IsVisible && System.Windows.Interop.ComponentDispatcher.IsThreadModal)
                {
                    window.DialogResult = dialogResult;
                }

                window.Close();
            }
        }
    }

    public static class ScreenExtensions
    {
        public static void TryActivate(this object potentialActivatable)
        {
            (potentialActivatable as IActivate)?.Activate();
        }

        public static void TryDeactivate(this object potentialDeactivatable, bool close)
        {
            (potentialDeactivatable as IDeactivate)?.Deactivate(close);
        }
    }

    /// <summary>
    /// Unlike Caliburn.Micro, this stub's Conductor does not override CanClose, so asking it gives
    /// true without consulting its active item.
    /// </summary>
    public class Conductor<T> : Screen, IConductor where T : class
    {
        private T _activeItem;

        public T ActiveItem
        {
            get { return _activeItem; }
            set { ActivateItem(value); }
        }

        /// <summary>
        /// Deactivates the active item and activates this one.
        /// </summary>
        public virtual void ActivateItem(T item)
        {
            if (item != null && item.Equals(ActiveItem))
            {
                if (IsActive)
                {
                    ScreenExtensions.TryActivate(item);
                }

                return;
            }

            // The current item is deactivated without asking its CanClose; Caliburn.Micro asks
            // first through its close strategy and keeps the item active on a refusal.
            ScreenExtensions.TryDeactivate(ActiveItem, true);
            ChangeActiveItem(item);
        }

        public virtual void DeactivateItem(T item, bool close)
        {
            if (item == null || !item.Equals(ActiveItem))
            {
                return;
            }

            GuardClose(item, close, () => ChangeActiveItem(default(T), item, close));
        }

        void IConductor.ActivateItem(object item) => ActivateItem((T)item);

        void IConductor.DeactivateItem(object item, bool close) => DeactivateItem((T)item, close);

        protected void ChangeActiveItem(T newItem)
        {
            SetActive(newItem);
        }

        private void ChangeActiveItem(T newItem, T oldItem, bool close)
        {
            ScreenExtensions.TryDeactivate(oldItem, close);
            SetActive(newItem);
        }

        protected void SetActive(T newItem)
        {
            if (newItem is IChild child)
            {
                child.Parent = this;
            }

            _activeItem = newItem;
            if (IsActive)
            {
                ScreenExtensions.TryActivate(newItem);
            }

            NotifyOfPropertyChange(nameof(ActiveItem));
        }

        protected static void GuardClose(T item, bool close, System.Action then)
        {
            if (close && item is IGuardClose guard)
            {
                guard.CanClose(canClose =>
                {
                    if (canClose)
                    {
                        then();
                    }
                });
            }
            else
            {
                then();
            }
        }

        protected override void OnActivate()
        {
            ScreenExtensions.TryActivate(ActiveItem);
        }

        protected override void OnDeactivate(bool close)
        {
            ScreenExtensions.TryDeactivate(ActiveItem, close);
        }

        public partial class Collection
        {
            /// <summary>
            /// Holds a list of items of which one is active; closing the active one activates the
            /// next.
            /// </summary>
            public class OneActive : Conductor<T>
            {
                /// <summary>
                /// Closing this conductor only deactivates its active item here, since OnDeactivate
                /// is inherited; Caliburn.Micro's OneActive closes every item and clears Items.
                /// </summary>
                private readonly BindableCollection<T> _items = new BindableCollection<T>();

                public IObservableCollection<T> Items => _items;

                public override void ActivateItem(T item)
                {
                    if (item != null && !_items.Contains(item))
                    {
                        _items.Add(item);
                    }

                    if (item != null && item.Equals(ActiveItem))
                    {
                        if (IsActive)
                        {
                            ScreenExtensions.TryActivate(item);
                        }

                        return;
                    }

                    ScreenExtensions.TryDeactivate(ActiveItem, false);
                    SetActive(item);
                }

                public override void DeactivateItem(T item, bool close)
                {
                    if (item == null)
                    {
                        return;
                    }

                    if (!close)
                    {
                        ScreenExtensions.TryDeactivate(item, false);
                        return;
                    }

                    GuardClose(item, true, () =>
                    {
                        var wasActive = item.Equals(ActiveItem);
                        var index = _items.IndexOf(item);
                        ScreenExtensions.TryDeactivate(item, true);
                        _items.Remove(item);
                        if (wasActive)
                        {
                            // With A, B, C and B active, closing B activates C here (index 1 after
                            // removal), while Caliburn.Micro picks the item before the closed one,
                            // A; closing the first or last item picks the same in both.
                            SetActive(_items.Count == 0 ? null : _items[Math.Min(index, _items.Count - 1)]);
                        }
                    });
                }
            }
        }
    }
}
