/*
 * Turns OperationNoAdminPrivileges messages into a user prompt and, if the user approves, into
 * queued elevated updates. Read pushes the message's apps into a subject that acts as this nano's
 * trigger. Connect pairs each batch with the current Translations, drops apps whose Id was already
 * seen, logs the batch and skips it if empty. The prompt runs on the UI dispatcher and processing
 * resumes on the default scheduler. Approved apps are appended to the ElevatedUpdates stream.
 */
using System.Reactive;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using InTouch.App.Services.Shell.Notifications;
using InTouch.IPC.DTOs.OperationEvents;
using InTouch.IPC.Subscriber.Messaging;
using Flow.Reactive.Services;
using InTouch.App.Flow.ElevatedUpdates.Streams.Internal;
using InTouch.App.Flow.Translation.Streams;
using InTouch.App.Prompts;
using InTouch.DTO;
using Velnonor.Logging;
using InTouch.IPC.Subscriber.Messaging.Messages;
using Reactive.Bindings.Extensions;

namespace InTouch.App.Flow.ElevatedUpdates.Nanos;

internal class ElevatedUpdateTrigger : TriggerNano<IReadOnlyCollection<(AppInfo App, Guid Id, OperationContext OperationContext)>>, IReadMessage<OperationNoAdminPrivileges>
{
    private readonly IPromptsManager _prompts;
    private readonly ILogger _logger;

    public override IObservable<Unit> Connect()
    {
        // Each batch becomes an inner sequence, and Concat subscribes to them one after another,
        // so the next prompt is not shown until the previous one is answered and its update
        // applied.
        return TriggerWithQuery<Translations>()
            .Select(payload => (appRequests: payload.Item1, requestIds: payload.Item1.Select(app => app.Id), translations: payload.Item2))
            .Scan(
                (prev, cur) =>
                {
                    // Filter out eventual duplicates messages
                    var newRequests = cur.appRequests.Where(request => !prev.requestIds.Contains(request.Id)).ToList();
                    // Seen Ids build up by concatenation, so an Id from any earlier batch is
                    // filtered out: batches {A,B} then {B,C} yield only C the second time. Scan
                    // emits the first batch unchanged. A batch whose Ids were all seen becomes
                    // empty and is logged as discarded.
                    return (newRequests, prev.requestIds.Concat(newRequests.Select(app => app.Id)), cur.translations);
                })
            .Do(_ =>
            {
                var haveRequests = _.appRequests.Any();
                var message = haveRequests 
                    ? $"Message OperationNoAdminPrivileges received. Requesting elevation for " + string.Join(", ", _.appRequests.Select(app => $"{app.OperationContext} {app.App}")) 
                    : $"Message OperationNoAdminPrivileges discarded because there are no apps";
                
                _logger.Debug(message);
            })
            .Where(appRequestsAndTranslation => appRequestsAndTranslation.appRequests.Any())
            .Select(appsAndTranslation => Observable.Return(appsAndTranslation)
                .Select(app => app)
                .ObserveOnUIDispatcher()
                .Select(x => PromptForPermission(x.appRequests, x.translations))
                .ObserveOn(Scheduler.Default)
                .Where(prompt => prompt switch
                {
                    PromptOption.Ok => true,
                    PromptOption.Abort => false,
                    PromptOption.Cancel => false,
                    _ => throw new NotSupportedException($"This prompt should only return Ok or Cancel. {prompt} value not supported"),
                })
                .Select(_ => appsAndTranslation.appRequests)
                .Select(apps => apps.Select(app => new ElevatedUpdate(app.App, app.Id, app.OperationContext)))
                .Update<IEnumerable<ElevatedUpdate>, Streams.Internal.ElevatedUpdates>(
                    this,
                    (updates, elevatedUpdates) =>
                    {
                        // We add to the existing updates.
                        elevatedUpdates.AddRange(updates);
                    }))
            .Concat();
    }

    /// <summary>
    /// Builds a warning prompt with OK and Cancel, defaulting to Cancel, whose message has one
    /// tab-indented line per app: the localized operation context, then the app name. Only Ok lets
    /// the batch through; Abort and Cancel drop it, and any other answer throws
    /// NotSupportedException and errors the stream.
    /// </summary>
    private PromptOption PromptForPermission(IReadOnlyCollection<(AppInfo App, Guid Id, OperationContext OperationContext)> apps, Translations translations)
    {
        var prompt = new Prompt(translations.Resources["Prompt_AdminPrivileges_Confirmation_Title"],
            string.Format(translations.Resources["Prompt_AdminPrivileges_Confirmation_Message"], string.Join("", apps.Select(app => "\n\t" + translations.Resources[$"OperationContext_{app.OperationContext}"] + " " + app.App.Name)))
            , PromptType.Warning, 
            PromptOptionSet.OkCancel, PromptOption.Cancel)
        {
            UserAccessControlOptions = new[] { PromptOption.Ok }
        };

        return _prompts.PromptAndOpen(prompt);
    }

    protected override IObservable<IReadOnlyCollection<(AppInfo App, Guid Id, OperationContext OperationContext)>> Trigger => MessageTrigger;
    /// <summary>
    /// A plain Subject does not replay, so messages read before Connect subscribes are lost.
    /// </summary>
    private Subject<IReadOnlyCollection<(AppInfo App, Guid Id, OperationContext OperationContext)>> MessageTrigger { get; } = new();

    public ElevatedUpdateTrigger(IMessageAggregator messageAggregator, IPromptsManager prompts, ILogger logger)
    {
        _prompts = prompts;
        _logger = logger;
        // Wait blocks until the subscription is registered, so Read can receive messages as soon
        // as the constructor returns.
        messageAggregator.SubscribeAsync(this)
            .Wait();
    }

    public void Read(OperationNoAdminPrivileges message)
    {
        MessageTrigger.OnNext(message.AppsWithUnfinishedOperations);
    }
}
