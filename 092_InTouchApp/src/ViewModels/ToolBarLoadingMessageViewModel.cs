/*
 * Holds a loading message and its visibility for the toolbar. The caller supplies both properties,
 * so whoever created them controls what is shown.
 */
using System.Reactive.Disposables;
using Reactive.Bindings;
namespace InTouch.App.ViewModels
{
    public class ToolBarLoadingMessageViewModel : IToolBarLoadingMessage
    {
        private bool _disposed = false;

        public ReactiveProperty<string> Message { get; }
        public ReactiveProperty<bool> IsVisible { get; }
        public string Icon { get; }

        private CompositeDisposable Properties { get; } = new CompositeDisposable();

        public ToolBarLoadingMessageViewModel(ReactiveProperty<string> message, ReactiveProperty<bool> isVisible)
        {
            Message = message;
            IsVisible = isVisible;
        }

        public void Dispose()
        {
            // The flag makes repeated Dispose calls do nothing.
            if (_disposed)
                return;

            _disposed = true;

            Properties?.Dispose();
        }
    }
}
