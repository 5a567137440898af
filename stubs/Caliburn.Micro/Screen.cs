// Stand-in for Caliburn.Micro 3.x Screen and ViewAware: a view model with a view and a
// synchronous activate/deactivate/close lifecycle.
using System.Windows;

namespace Caliburn.Micro
{
    public class ViewAware : PropertyChangedBase
    {
        private object _view;

        /// <summary>
        /// The view attached to this model by the window manager, or null.
        /// </summary>
        public virtual object GetView(object context = null)
        {
            return _view;
        }

        internal void AttachView(object view)
        {
            _view = view;
        }
    }

    public class Screen : ViewAware
    {
        public bool IsActive { get; private set; }

        internal void Activate()
        {
            if (IsActive)
            {
                return;
            }

            IsActive = true;
            OnActivate();
        }

        internal void Deactivate(bool close)
        {
            if (!IsActive)
            {
                return;
            }

            IsActive = false;
            OnDeactivate(close);
        }

        protected virtual void OnActivate()
        {
        }

        protected virtual void OnDeactivate(bool close)
        {
        }

        /// <summary>
        /// Closes the window showing this screen, which deactivates it.
        /// </summary>
        public virtual void TryClose()
        {
            (GetView() as Window)?.Close();
        }
    }
}
