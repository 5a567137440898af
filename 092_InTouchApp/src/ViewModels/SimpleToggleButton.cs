/*
 * Backs a two-state toggle whose labels come from the flow's translations and whose checked state
 * is loaded in the background. The constructor binds the labels, stores the callbacks and starts
 * initialization. Initialization keeps calling the supplied initializer until it returns or
 * cancellation is requested, and puts the result in Property, which raises change notifications.
 * ChangedCommand runs the check or uncheck callback on a thread-pool task, chosen by the current
 * Property value. Dispose cancels the shared token source.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using InTouch.App.Commands;
using Reactive.Bindings;
using Flow.Reactive;
using Flow.Reactive.ReactiveProperty;
using System.Reactive.Disposables;
using InTouch.App.Flow.Translation.Streams;

namespace InTouch.App.ViewModels
{
    public class SimpleToggleButton : INotifyPropertyChanged, IDisposable
    {
        private bool _visible;
        private bool _property;

        private Task _initialization;

        /// <summary>
        /// Shared by the command tasks and the initialization loop. Cancelling it in Dispose ends
        /// the retry loop and keeps command tasks that have not started from running.
        /// </summary>
        private readonly CancellationTokenSource _tokenSource = new CancellationTokenSource();

        private readonly Action _onCheck;
        private readonly Action _onUncheck;
        private readonly Func<bool> _initialize;

        public ReactiveProperty<string> OnLabel { get; }
        public ReactiveProperty<string> OffLabel { get; }
        public ReactiveProperty<string> Label { get; }
        public IObservable<bool> Enabled { get; }

        public ActionCommand ChangedCommand { get; }

        public bool IsVisible
        {
            get => _visible;
            set
            {
                // Assigning an equal value returns early, so bindings see no notification for a
                // no-op assignment.
                if (_visible == value)
                {
                    return;
                }

                _visible = value;
                NotifyPropertyChanged();
            }
        }

        public bool Property
        {
            get => _property;
            set
            {
                if (_property == value)
                {
                    return;
                }

                _property = value;
                NotifyPropertyChanged();
            }
        }

        public SimpleToggleButton(
            IFlow flow,
            IObservable<bool> serviceUp,
            string resourceName,
            Action onCheck,
            Action onUncheck,
            Func<bool> initialize,
            bool isVisible,
            CompositeDisposable disposer)
        {
            Enabled = serviceUp;

            _onCheck = onCheck;
            _onUncheck = onUncheck;
            _initialize = initialize;

            ChangedCommand = new ActionCommand(async () =>
            {
                await OnChangedCommand();
            }
            );


            Label = flow
                .Bind((Translations translations) => translations.ResourceOrDefault(resourceName), disposer);

            OnLabel = flow
                .Bind((Translations translations) => translations.ResourceOrDefault("ToggleButtonOn"), disposer);

            OffLabel = flow
               .Bind((Translations translations) => translations.ResourceOrDefault("ToggleButtonOff"), disposer);

            IsVisible = isVisible;

            _initialization = new Task(async () =>
            {
                await Initialize();
            });

            // Initialization starts during construction, so the first call to the initializer
            // comes about 500 ms after the object is created.
            _initialization.Start();
        }

        public async Task OnChangedCommand()
        {
            await Task.Run(() =>
            {
                try
                {
                    // Property is read when the task runs: true selects the check callback and
                    // false the uncheck callback. Exceptions from either callback are written to
                    // the console and not rethrown, so the returned task still completes normally.
                    var action = Property ? _onCheck : _onUncheck;
                    action();
                }
                catch (Exception ex)
                {
                    System.Console.WriteLine(ex.Message);
                }
            }, _tokenSource.Token
            );
        }

        public async Task Initialize()
        {
            await Task.Run(() =>
                {
                    var success = false;
                    do
                    {
                        try
                        {
                            // Each attempt waits 500 ms first, so a failing initializer is retried
                            // about twice a second. If the token is cancelled during the wait,
                            // Wait throws, the catch logs the exception, and the loop condition
                            // then stops the loop.
                            Task.Delay(500, _tokenSource.Token).Wait(_tokenSource.Token);
                            Property = _initialize();
                            success = true;
                        }
                        catch (Exception ex)
                        {
                            System.Console.WriteLine(ex.Message);
                        }

                    } while (!success && !_tokenSource.IsCancellationRequested);
                }, _tokenSource.Token
            );
        }

        public event PropertyChangedEventHandler? PropertyChanged;

        private void NotifyPropertyChanged([CallerMemberName]string propertyName = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public void Dispose()
        {
            // Cancellation comes first so the retry loop can exit. The wait is capped at 100 ms
            // before the task and the token source are disposed.
            _tokenSource.Cancel();
            _initialization.Wait(100);
            _initialization.Dispose();
            _tokenSource.Dispose();
        }
    }
}
