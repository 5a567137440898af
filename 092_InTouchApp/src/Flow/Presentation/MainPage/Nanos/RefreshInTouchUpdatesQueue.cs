/*
 * Bridges refresh-status messages from the message bus into the shared RefreshInTouchData stream.
 * The constructor registers this instance with the bus. Read maps each RefreshInTouchUpdating
 * message to an icon status and pushes it, with the last successful sync date, into
 * StatusPublisher. StatusPublisher is the trigger that Connect subscribes to. Connect copies both
 * values into the shared data.
 */
namespace InTouch.App.Flow.Presentation.MainPage.Nanos;

using System;
using System.Linq;
using System.Reactive.Subjects;
using global::Flow.Reactive.Services;
using DTO;
using IPC.Subscriber.Messaging;
using IPC.Subscriber.Messaging.Messages;
using Streams;
using Unit = System.Reactive.Unit;
using ViewModels;

using static DTO.RefreshInTouchStatus;

internal class RefreshInTouchUpdatesQueue : TriggerNano<(RefreshIconStatus Status, DateTimeOffset? LastSuccessfulSyncDate)>, IReadMessage<RefreshInTouchUpdating>
{
    /// <summary>
    /// A plain Subject keeps no values, so anything Read pushes before Connect subscribes is lost.
    /// </summary>
    private SubjectBase<(RefreshIconStatus Status, DateTimeOffset? LastSuccessfulSyncDate)> StatusPublisher { get; } = new Subject<(RefreshIconStatus Status, DateTimeOffset? LastSuccessfulSyncDate)>();

    public override IObservable<Unit> Connect() => Trigger.Update<(RefreshIconStatus, DateTimeOffset?), RefreshInTouchData>(this, (latestData, refreshInTouchData) =>
    {
        refreshInTouchData.Status = latestData.Item1;
        refreshInTouchData.LastSuccessfulSyncDate = latestData.Item2;
    });

    protected override IObservable<(RefreshIconStatus Status, DateTimeOffset? LastSuccessfulSyncDate)> Trigger => StatusPublisher;

    public RefreshInTouchUpdatesQueue(IMessageAggregator bus)
    {
        // Wait blocks the constructor until the bus subscription task finishes, so registration is
        // complete when construction returns.
        bus.SubscribeAsync(this).Wait();
    }

    public void Read(RefreshInTouchUpdating message)
    {
        RefreshIconStatus newStatus;
        switch (message.Status)
        {
            // All three loading steps, and the pauses between them, collapse into one Checking
            // state for the icon: the refresh ends only with Success or Error.
            case DataReady:
            case HadError:
            case Catalog:
            case RefreshingLicenses:
            case RefreshingProductLines:
                newStatus = RefreshIconStatus.Checking;
                break;
            case Success:
                newStatus = RefreshIconStatus.Completed;
                break;
            case Error:
                // The first entry with a non-null error picks the failure status; if no entry has
                // an error, First throws InvalidOperationException out of Read.
                var faultedStep = message.ErrorByEachStep.First(x => x.Value != null).Key;
                switch (faultedStep)
                {
                    case Catalog:
                        newStatus = RefreshIconStatus.FailToLoadCatalog;
                        break;
                    case RefreshingLicenses:
                        newStatus = RefreshIconStatus.FailToLoadLicenses;
                        break;
                    case RefreshingProductLines:
                        newStatus = RefreshIconStatus.FailToLoadAvailableProductLines;
                        break;
                    // A fault recorded for a step with no matching icon status, such as DataReady
                    // or HadError, throws, and nothing is published.
                    default:
                        throw new System.ArgumentOutOfRangeException();
                }
                break;
            // Any status value not listed above also throws, so the subject gets nothing for that
            // message.
            default:
                throw new System.ArgumentOutOfRangeException();
        }
        // For example, a Success message with a sync date pushes (Completed, that date); Connect
        // then sets both fields of the shared data.
        StatusPublisher.OnNext((newStatus, message.LastSuccessfulSyncDate));
    }
}
