/*
 * Turns a stream of operation reports into bindable progress state for an app tile: a busy flag, a
 * percentage, a localized message, and a cancel button with its tooltip, visibility and enabled
 * state. Each property combines reports with translations or the throttled service status. Every
 * subscription is added to one CompositeDisposable that Dispose releases. A cancel click marks a
 * request as pending, takes one non-null report, sends a CancelCommand for that report's name and
 * id through the flow, and clears the mark when the send yields a result.
 */
using System;
using System.Linq;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Windows;
using Flow.Reactive;
using Flow.Reactive.ReactiveProperty;
using Flow.Rx.Extensions;
using InTouch.App.Flow.Operations.Streams;
using InTouch.App.Flow.Status.Streams;
using InTouch.App.Flow.Translation.Streams;
using InTouch.DTO;
using InTouch.IPC.DTOs.OperationEvents;
using Reactive.Bindings;

namespace InTouch.App.ViewModels.Tile
{
    public class TileProgressViewModel : IDisposable
    {
        /// <summary>
        /// Makes repeated Dispose calls return early.
        /// </summary>
        private bool _disposed;

        public ReactiveProperty<bool> Indeterminate { get; }

        public ReactiveProperty<double> Percentage { get; }

        public ReactiveProperty<string> Message { get; }

        public ReactiveCommand CancelCommand { get; }

        public ReactiveProperty<string> CancelTooltip { get; }

        public ReactiveProperty<Visibility> CancelVisibility { get; }

        public ReactiveProperty<bool> CancelEnabled { get; }

        /// <summary>
        /// True while the status is anything but ServiceDown. It feeds CancelEnabled.
        /// </summary>
        private IObservable<bool> ServiceRunning { get; }

        /// <summary>
        /// Owns every property, the cancel command and the cancel pipeline subscription, so
        /// disposing it stops them all.
        /// </summary>
        private readonly CompositeDisposable _properties = new CompositeDisposable();

        public TileProgressViewModel(IObservable<OperationReport> reportObs, IFlow flow)
        {
            var translationsObs = flow.Query<Translations>();
            // Throttle passes a status on only after half a second without changes, so brief
            // flapping never reaches the tile. Publish with RefCount lets Indeterminate and
            // ServiceRunning share one subscription to the bound state.
            var statusObs = flow.Bind<InTouchStatus, InTouchState>(intouch => intouch.Status, _properties)
                .Throttle(TimeSpan.FromSeconds(0.5))
                .Publish()
                .RefCount();

            // The tile is busy without a meaningful percentage in four cases: while cancelling,
            // when Status is zero, at the Install step when related apps exist, or while the
            // service is down. For example, an Install step report with two related apps stays
            // indeterminate even if its percentage moves.
            Indeterminate = reportObs
                .CombineLatest(statusObs, (report, serviceStatus) =>
                    report.Canceling
                    || report.Status == 0
                    || (report.Step == OperationStepsEnum.Install && report.RelatedApps.Any())
                    || serviceStatus == InTouchStatus.ServiceDown)
                .ToReactiveProperty(_properties);

            // Nothing is produced until both a report and translations have arrived. After that,
            // every new report or translation set recomputes the text.
            Message = reportObs
                .CombineLatest(translationsObs, (report, translations) =>
                {
                    // Cancelling takes precedence over every status and context.
                    if (report.Canceling)
                        return translations.Resources["Application_Cancel"];

                    // An unknown context throws ArgumentOutOfRangeException and an unknown status
                    // throws IndexOutOfRangeException. Either exception, thrown inside the
                    // selector, ends the Message stream with an error.
                    switch (report.Status)
                    {
                        case OperationStatus.Requesting:
                            switch (report.Context)
                            {
                                case OperationContext.Install:
                                    return translations.Resources["Application_Install_Request"];
                                case OperationContext.Uninstall:
                                    return translations.Resources["Application_Uninstall_Request"];
                                case OperationContext.Repair:
                                    return translations.Resources["Application_Repair_Request"];
                                case OperationContext.Update:
                                    return translations.Resources["Application_Update_Request"];
                                case OperationContext.Resume:
                                    return translations.Resources["Application_Resume_Request"];
                                default:
                                    throw new ArgumentOutOfRangeException();
                            }
                        case OperationStatus.Started:
                            switch (report.Context)
                            {
                                case OperationContext.Install:
                                    return translations.Resources["Application_InstallMessages_Start"];
                                case OperationContext.Uninstall:
                                    return translations.Resources["Application_UninstallMessages_Start"];
                                case OperationContext.Repair:
                                    return translations.Resources["Application_RepairMessages_Start"];
                                case OperationContext.Update:
                                    return translations.Resources["Application_UpdateMessages_Start"];
                                case OperationContext.Resume:
                                    return translations.Resources["Application_ResumeMessages_Start"];
                                default:
                                    throw new ArgumentOutOfRangeException();
                            }
                        case OperationStatus.OnGoing:
                            // The key is built from the step name, so a report at the Install step
                            // looks up StepProgress_Install.
                            return translations.Resources[$"StepProgress_{report.Step}"];
                        case OperationStatus.Finished:
                            // Any exit code other than Success shows the generic failure text,
                            // whatever the context.
                            if (report.ExitCode != OperationExitCodeEnum.Success)
                                return translations.Resources["Application_GenericMessages_UnexpectedFailure"];

                            switch (report.Context)
                            {
                                case OperationContext.Install:
                                    return translations.Resources["Application_InstallMessages_Finish"];
                                case OperationContext.Uninstall:
                                    return translations.Resources["Resources_Application_UninstallMessages_Finish"];
                                case OperationContext.Repair:
                                    return translations.Resources["Application_RepairMessages_Finish"];
                                case OperationContext.Update:
                                    return translations.Resources["Application_UpdateMessages_Finish"];
                                case OperationContext.Resume:
                                    return translations.Resources["Application_ResumeMessages_Finish"];
                                default:
                                    throw new ArgumentOutOfRangeException();
                            }
                        default:
                            throw new IndexOutOfRangeException();
                    }
                })
                .ToReactiveProperty(_properties);

            // Passes the report percentage through unchanged, even while Indeterminate is true.
            Percentage = reportObs
                .Select(report => report.Percentage)
                .ToReactiveProperty(_properties);

            CancelTooltip = translationsObs
                .Select(translations => translations.Resources["Application_Cancel_Tooltip"])
                .ToReactiveProperty(_properties);

            // CanExecute follows the latest report. It is true only for install or update
            // operations that are not already cancelling.
            CancelCommand = reportObs
                .Select(report => !report.Canceling
                                  && (report.Context == OperationContext.Install || report.Context == OperationContext.Update))
                .ToReactiveCommand()
                .DisposeOn(_properties);

            ServiceRunning = statusObs.Select(state => state != InTouchStatus.ServiceDown);

            // Set on a click and cleared when the send returns. It disables the button at once
            // instead of waiting for a report that shows Canceling.
            var cancelRequested = new BehaviorSubject<bool>(false);

            // Requires the service to be up, the report not to be cancelling and no cancel request
            // to be in flight. All three inputs must have emitted before any value appears.
            CancelEnabled = reportObs
                .CombineLatest(ServiceRunning, cancelRequested, (report, running, cancelling) => running && !report.Canceling && !cancelling)
                .ToReactiveProperty(_properties);

            // Visible only during the OnGoing phase of an install or update, and collapsed in
            // every other status or context.
            CancelVisibility = reportObs
                .Select(report => report.Status == OperationStatus.OnGoing
                                  && (report.Context == OperationContext.Install || report.Context == OperationContext.Update))
                .Select(visible => visible ? Visibility.Visible : Visibility.Collapsed)
                .ToReactiveProperty(_properties);

            // Take(1) limits each click to the first non-null report the stream yields. The
            // command therefore carries that operation's name and id and does not follow later
            // reports.
            CancelCommand
                .Do(_ => cancelRequested.OnNext(true))
                .ConcatSelect(_ => reportObs.Where(r => r != null).Take(1))
                .Select(report => new Flow.Operations.Commands.CancelCommand(report.Name, report.Id))
                .ConcatSelect(cmd => flow.Send(cmd))
                .Do(_ => cancelRequested.OnNext(false))
                .Subscribe(_ => { })
                .AddToDisposables(_properties);
        }

        /// <summary>
        /// Releases the properties, the command and the cancel subscription in one call.
        /// </summary>
        public void Dispose()
        {
            if (_disposed)
                return;

            _properties?.Dispose();
            _disposed = true;
        }
    }
}
