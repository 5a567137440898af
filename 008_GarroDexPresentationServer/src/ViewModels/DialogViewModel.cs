using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using GarroDex.Presentation.Server.Interfaces;

namespace GarroDex.Presentation.Server.ViewModels
{
    /// <summary>
    /// Base of the dialogs shown on their own thread: property change notification, the title and
    /// the show, hide and close calls, which go to the hosting window.
    /// </summary>
    public abstract class DialogViewModel : IDialog, IWindowAware, INotifyPropertyChanged
    {
        private string _title;
        private bool _isClosed;

        public event PropertyChangedEventHandler PropertyChanged;

        public event EventHandler Closed;

        public string Title
        {
            get { return _title; }
            protected set { Set(ref _title, value); }
        }

        public bool IsClosed
        {
            get { return _isClosed; }
            private set { Set(ref _isClosed, value); }
        }

        public IWindow ParentWindow { get; set; }

        public virtual bool CanClose()
        {
            return !IsClosed;
        }

        public void TryToClose()
        {
            if (CanClose())
            {
                ParentWindow?.CloseWindow();
            }
        }

        public bool Hide()
        {
            return ParentWindow != null && ParentWindow.HideWindow();
        }

        public bool Show()
        {
            return ParentWindow != null && ParentWindow.ShowWindow();
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing && !IsClosed)
            {
                ParentWindow?.CloseWindow();
            }
        }

        /// <summary>
        /// Called by the hosting window once it has closed.
        /// </summary>
        internal void OnWindowClosed()
        {
            IsClosed = true;
            Closed?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Sets the field and raises PropertyChanged when the value changed; returns whether it did.
        /// </summary>
        protected bool Set<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
        {
            if (EqualityComparer<T>.Default.Equals(field, value))
            {
                return false;
            }

            field = value;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
            return true;
        }
    }
}
