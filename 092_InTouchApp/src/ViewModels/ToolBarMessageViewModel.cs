/*
 * Shows a toolbar message with an icon while a monitored service reports itself unavailable.
 */
using System.Reactive.Disposables;
using System.Reactive.Linq;
using InTouch.ServiceMonitor.Monitor;
using Reactive.Bindings;
namespace InTouch.App.ViewModels
{
    public class ToolBarMessageViewModel : IToolBarMessage
    {
        private bool _disposed = false;

        public ReactiveProperty<string> Message { get; }
        public ReactiveProperty<bool> IsVisible { get; }

        public string Icon { get; }

        private CompositeDisposable Properties { get; } = new CompositeDisposable();

        public ToolBarMessageViewModel(IMonitor monitor, ReactiveProperty<string> message, string icon)
        {

            // Visibility is the inverse of the monitor's availability stream: false shows the
            // message and true hides it. The intermediate read-only property is registered with
            // Properties, so Dispose ends the subscription to the monitor.
            IsVisible = new ReactiveProperty<bool>(monitor.IsAvailable
                .Select(x => !x)
                .ToReadOnlyReactiveProperty()
                .DisposeOn(Properties));

            Message = message;
            Icon = icon;
        }

        public void Dispose()
        {
            if (_disposed)
                return;

            _disposed = true;

            Properties?.Dispose();
        }
    }
}
