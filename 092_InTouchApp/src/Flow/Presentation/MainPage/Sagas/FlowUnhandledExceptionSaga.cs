/*
 * Subscribes to the flow's unhandled exceptions at construction and answers each one by logging
 * it, launching a new process from the current executable and shutting down the WPF application,
 * so a fault in the pipeline ends in a restart.
 */
using Flow.Reactive;
using Flow.Rx.Extensions;
using Flow.Reactive.Sagas;
using Velnonor.Logging;
using System;
using System.Diagnostics;
using System.Reactive.Disposables;
using System.Windows;

namespace InTouch.App.Flow.Presentation.MainPage.Sagas
{
    internal class FlowUnhandledExceptionSaga : IDisposable, ISaga
    {
        private readonly CompositeDisposable _composite = new CompositeDisposable();

        public FlowUnhandledExceptionSaga(IFlow flow, ILogger logger)
        {
            flow.UnhandledException
                .Subscribe(ex =>
                {
                    logger.Error(ex);

                    Process.Start(Process.GetCurrentProcess().MainModule.FileName);
                    Application.Current.Shutdown();
                })
                .AddToDisposables(_composite);
        }

        /// <summary>
        /// Disposing ends the subscription; after that, exceptions are neither logged nor turned
        /// into a restart.
        /// </summary>
        public void Dispose()
        {
            _composite?.Dispose();
        }
    }
}
