/*
 * Serves as the base for dialog view models: it makes itself the window's data context, forwards
 * property-change notifications, and closes the window through the application dispatcher. One
 * optional activation handler can be attached to the window, and Dispose detaches it.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows.Threading;
using System.Windows;
using System;
using InTouch.App.Prompts;

namespace InTouch.App.ViewModels;

internal class DialogViewModel : IDisposable
{
    protected IWindow Window { get; private set; }

    internal DialogViewModel(IWindow window)
    {
        Window = window;
        Window.DataContext = this;
    }

    private event EventHandler OnActivate;

    /// <summary>
    /// Only one handler may be added, and a second call throws. With no window, the handler is not
    /// stored at all.
    /// </summary>
    protected void AddOnActivate(EventHandler onActivate)
    {
        if (OnActivate != null)
        {
            throw new InvalidOperationException("OnActivate event already set");
        }

        if (Window is not null)
        {
            OnActivate = onActivate;
            Window.OnActivatedAsync += OnActivate;
        }
    }

    public event PropertyChangedEventHandler PropertyChanged;

    /// <summary>
    /// TryClose runs on a pool thread and waits there for the dispatcher, so the caller is not
    /// blocked.
    /// </summary>
    protected Task TryCloseAsync(bool? dialogResult = null)
    {
        return Task.Run(() => TryClose(dialogResult));
    }

    protected void TryClose(bool? dialogResult = null)
    {
        Application.Current.Dispatcher.Invoke(() =>
        {
            if (Window is null)
            {
                return;
            }

            // A null result closes the window outright; a value is assigned as DialogResult
            // instead.
            if (!dialogResult.HasValue)
            {
                Window.Close();
            }
            else
            {
                Window.DialogResult = dialogResult.Value;
            }
        });
    }

    public virtual void Dispose()
    {
        // The window reference is dropped only when an activation handler had been registered.
        if (Window is not null && OnActivate is not null)
        {
            Window.OnActivatedAsync -= OnActivate;
            Window = null;
        }
    }

    protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }
}
