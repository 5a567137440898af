/*
 * Turns a stream of service-side operation reports for one tile into bindable progress state. That
 * state covers visibility, an indeterminate flag, a percentage, a translated status message, and a
 * cancel button with its tooltip, visibility and enabled state. Every property and subscription is
 * built once in the constructor and registered in one CompositeDisposable, so Dispose tears down
 * the whole graph. Service status from the flow feeds both the indeterminate flag and cancel
 * enabling through one shared, throttled subscription. Executing the cancel command sends a
 * CancelCommand for the latest report through the flow, and a local flag keeps the button disabled
 * until that send emits.
 */
using Flow.Reactive.ReactiveProperty;
using Flow.Rx.Extensions;
using InTouch.App.Flow.Operations.Commands;
using InTouch.App.Flow.Operations.Streams;
using InTouch.App.Flow.Status.Streams;
using InTouch.App.Flow.Translation.Streams;
using InTouch.DTO;
using InTouch.IPC.DTOs.OperationEvents;
using Reactive.Bindings;
using System;
using System.Linq;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Windows;

namespace InTouch.App.ViewModels.Tile
{
    public class TileServiceSideOperationProgressViewModel : IDisposable
    {
        /// <summary>
        /// Owns every reactive property, command and subscription created in the constructor;
        /// disposing it stops all of them.
        /// </summary>
        private readonly CompositeDisposable _properties = new();
        /// <summary>
        /// True while the throttled service status is anything other than ServiceDown; it is one of
        /// the three inputs of CancelEnabled.
        /// </summary>
        private readonly IObservable<bool> _serviceRunning;

        /// <summary>
        /// Guards Dispose so a second call returns without touching the disposables again.
        /// </summary>
        private bool _disposed;

        public ReactiveProperty<bool> Indeterminate { get; }
        public ReactiveProperty<double> Percentage { get; }
        public ReactiveProperty<string> Message { get; }
        public ReactiveCommand CancelCommand { get; }
        public ReactiveProperty<string> CancelTooltip { get; }
        public ReactiveProperty<Visibility> CancelVisibility { get; }
        public ReactiveProperty<bool> CancelEnabled { get; }
        public ReactiveProperty<bool> Visible { get; }


        public TileServiceSideOperationProgressViewModel(IObservable<ServiceSideOperationReport> reportObs, global::Flow.Reactive.IFlow flow)
        {
            var translationsObs = flow
                .Query<Translations>();

            // Publish().RefCount() shares one bound, throttled status subscription between
            // Indeterminate and CancelEnabled. Throttle passes a status only after it has stayed
            // unchanged for 0.5 s, so brief status flips do not reach the UI.
            var serviceStatusObs = flow
                .Bind((InTouchState intouch) => intouch.Status, _properties)
                .Throttle(TimeSpan.FromSeconds(0.5))
                .Publish()
                .RefCount();

            /*
             * Visible
             */
            Visible = reportObs
                .Select(report =>
                {
                    // Only Finished hides the progress; Requesting, Queued, Started, OnGoing and
                    // Failed all keep it shown.
                    var result = report.Status != ServiceSideOperationStatus.Finished;
                    Console.WriteLine($"{nameof(TileServiceSideOperationProgressViewModel)}: Visible = {result}");
                    return result;
                })
                .ToReactiveProperty(_properties);

            /*
             * Indeterminate
             */
            Indeterminate = reportObs.CombineLatest(serviceStatusObs, (report, serviceStatus) =>
                {
                    var step = report.Step;

                    var apps = report.RelatedApps;

                    // Because && binds tighter than ||, CheckingPrerequisites counts only when
                    // related apps exist. Any one of the four conditions makes the bar
                    // indeterminate; for example, a ServiceDown status does so even mid-install at
                    // 40%.
                    return report.Canceling ||
                           report.Status == ServiceSideOperationStatus.Requesting ||
                           step == OperationStepsEnum.CheckingPrerequisites &&
                           apps.Any() ||
                           serviceStatus == InTouchStatus.ServiceDown;
                })
                .ToReactiveProperty(_properties);

            /*
             * Message
             */
            Message = reportObs.CombineLatest(
                    translationsObs,
                    (report, translations) =>
                    {
                        // A pending cancel overrides every status-specific message.
                        if (report.Canceling)
                            return translations.Resources["Application_Cancel"];

                        switch (report.Status)
                        {
                            // Requesting and Queued share the request text for each context; a
                            // context outside the four listed throws inside the selector.
                            case ServiceSideOperationStatus.Requesting:
                            case ServiceSideOperationStatus.Queued:
                                return report.Context switch
                                {
                                    OperationContext.Install => translations.Resources["Application_Install_Request"],
                                    OperationContext.Uninstall => translations.Resources["Application_Uninstall_Request"],
                                    OperationContext.Repair => translations.Resources["Application_Repair_Request"],
                                    OperationContext.Update => translations.Resources["Application_Update_Request"],
                                    _ => throw new ArgumentOutOfRangeException()
                                };
                            case ServiceSideOperationStatus.Started:
                                return report.Context switch
                                {
                                    OperationContext.Install => translations.Resources[
                                        "Application_InstallMessages_Start"],
                                    OperationContext.Uninstall => translations.Resources[
                                        "Application_UninstallMessages_Start"],
                                    OperationContext.Repair => translations.Resources["Application_RepairMessages_Start"],
                                    OperationContext.Update => translations.Resources["Application_UpdateMessages_Start"],
                                    _ => throw new ArgumentOutOfRangeException()
                                };
                            case ServiceSideOperationStatus.OnGoing:
                                // The key is built from the step enum's name; for example, Step
                                // CheckingPrerequisites looks up
                                // StepProgress_CheckingPrerequisites.
                                return translations.Resources[$"StepProgress_{report.Step}"];
                            case ServiceSideOperationStatus.Finished:
                                // Any exit code other than Success gets the generic failure text,
                                // whatever the context.
                                if (report.ExitCode is not OperationExitCodeEnum.Success)
                                    return translations.Resources["Application_GenericMessages_UnexpectedFailure"];

                                return report.Context switch
                                {
                                    OperationContext.Install => translations.Resources["Application_InstallMessages_Finish"],
                                    OperationContext.Uninstall => translations.Resources["Resources_Application_UninstallMessages_Finish"],
                                    OperationContext.Repair => translations.Resources["Application_RepairMessages_Finish"],
                                    OperationContext.Update => translations.Resources["Application_UpdateMessages_Finish"],
                                    _ => throw new ArgumentOutOfRangeException()
                                };
                            case ServiceSideOperationStatus.Failed:
                                return translations.Resources["Application_Failed"];
                            default:
                                throw new IndexOutOfRangeException();
                        }
                    })
                .ToReactiveProperty(_properties);


            /*
             * Percentage
             */
            Percentage = reportObs
                .Select(report => report.Percentage)
                .ToReactiveProperty(_properties);

            /*
             * Cancel
             */
            CancelTooltip = translationsObs
                .Select(translations => translations.Resources["Application_Cancel_Tooltip"])
                .ToReactiveProperty(_properties);

            // CanExecute follows each report: it is true only when no cancel is in progress and
            // the context is Install or Update.
            CancelCommand = reportObs
                .Select(report => !report.Canceling &&
                                  report.Context is OperationContext.Install or OperationContext.Update)
                .ToReactiveCommand()
                .DisposeOn(_properties);

            _serviceRunning = serviceStatusObs.Select(state => state != InTouchStatus.ServiceDown);

            // Set to true while a cancel request is in flight, so the button disables before the
            // service reports Canceling. It starts false so that CombineLatest can emit as soon as
            // the other two inputs have.
            var cancelRequested = new BehaviorSubject<bool>(false);

            // With the service running, a report that is not canceling and no local request, the
            // result is true; any one of the three flipping disables the button.
            CancelEnabled = reportObs.CombineLatest(
                    _serviceRunning,
                    cancelRequested,
                    (report, running, cancelling) => running && !report.Canceling && !cancelling)
                .ToReactiveProperty(_properties);

            // Shown only while the operation is OnGoing for Install or Update, the same contexts
            // the command can execute for.
            CancelVisibility = reportObs.Select
                (report => report.Status == ServiceSideOperationStatus.OnGoing &&
                          report.Context switch
                          {
                              OperationContext.Install => true,
                              OperationContext.Update => true,
                              _ => false
                          })
                .Select(visible => visible
                    ? Visibility.Visible
                    : Visibility.Collapsed)
                .ToReactiveProperty(_properties);

            // Each execution marks the request, takes the first non-null report, and sends a
            // CancelCommand with that report's Name and Id through the flow. The flag is cleared
            // only once the send emits; until then it stays true and the button stays disabled.
            CancelCommand
                .Do(_ => cancelRequested.OnNext(true))
                .ConcatSelect(_ => reportObs
                    .Where(r => r != null)
                    .Take(1))
                .Select(report => new CancelCommand(report.Name, report.Id))
                .ConcatSelect(cmd => flow.Send(cmd))
                .Do(_ => cancelRequested.OnNext(false))
                .Subscribe(_ => { })
                .AddToDisposables(_properties);
        }

        public void Dispose()
        {
            if (_disposed)
                return;

            _properties?.Dispose();
            _disposed = true;
        }
    }
}
