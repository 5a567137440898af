/*
 * Turns the flow's AppSideOperationReport values into two bound properties for one application's
 * tile. Both bindings go into one disposable group, which Dispose releases a single time.
 */
using System;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using Flow.Reactive.ReactiveProperty;
using InTouch.App.Flow.Operations.Streams;
using Reactive.Bindings;

namespace InTouch.App.ViewModels.Tile
{
    /// <summary>
    /// Progress of an operation the app runs itself for this tile's application (run, restart service):
    /// visible from its start until it finishes.
    /// </summary>
    public class TileAppSideOperationProgressViewModel : IDisposable
    {
        private readonly CompositeDisposable _properties = new();
        private bool _disposed;

        public ReactiveProperty<bool> Visible { get; }

        public ReactiveProperty<string> Operation { get; }

        public TileAppSideOperationProgressViewModel(string app, global::Flow.Reactive.IFlow flow)
        {
            // Each report decides the value: it is true only when the status is Started and its
            // Application equals app exactly (ordinal, case-sensitive).
            Visible = flow.Bind((AppSideOperationReport report) =>
                    report.Status == AppSideOperationStatus.Started && string.Equals(report.Application, app), _properties);

            // A report for another application yields null.
            Operation = flow.Bind((AppSideOperationReport report) =>
                    string.Equals(report.Application, app) ? report.Type : null, _properties);
        }

        public void Dispose()
        {
            // Repeated calls are no-ops.
            if (_disposed)
                return;

            _properties.Dispose();
            _disposed = true;
        }
    }
}
