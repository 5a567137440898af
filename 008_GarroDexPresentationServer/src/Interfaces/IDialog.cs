/*
 * Dialog contract for a view hosted in an IWindow: title, closed state, a Closed event, and show,
 * hide and close requests.
 */
using System;
using System.ComponentModel;

namespace GarroDex.Presentation.Server.Interfaces
{
    public interface IDialog : IDisposable, INotifyPropertyChanged, IWindowAware
    {
        string Title { get; }

        bool IsClosed { get; }

        void TryToClose();

        event EventHandler Closed;

        bool CanClose();

        bool Hide();

        bool Show();
    }
}
