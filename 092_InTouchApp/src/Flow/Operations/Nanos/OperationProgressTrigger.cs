/*
 * Turns two kinds of step message into one StepProgress shape and folds them into the
 * ServiceSideOperationsHistory. Both Read overloads push into the same subject, and Connect moves
 * delivery onto the UI dispatcher before updating the report whose id matches. StepProgress
 * converts step, context and partial amount into an overall fraction of one using per-direction
 * weight tables. Each weight table sums to 100, so the overall fraction runs from 0 to 1. A report
 * already marked Finished is left untouched, so step messages that arrive after completion have no
 * effect.
 */
using Flow.Reactive.Services;
using InTouch.App.Flow.Operations.Streams;
using InTouch.IPC.DTOs.OperationEvents;
using InTouch.IPC.Subscriber.Messaging;
using InTouch.IPC.Subscriber.Messaging.Messages;
using Reactive.Bindings.Extensions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using System.Reactive.Subjects;

namespace InTouch.App.Flow.Operations.Nanos;

internal class OperationProgressTrigger : TriggerNano<StepProgress>,
    IReadMessage<OperationStepProgress>,
    IReadMessage<OperationStepProgressStarted>
{
    private readonly SubjectBase<StepProgress> _subject = new Subject<StepProgress>();

    public OperationProgressTrigger(IMessageAggregator aggregator)
    {
        aggregator.SubscribeAsync(this).Wait();
    }

    public override IObservable<Unit> Connect()
        => Trigger.ObserveOnUIDispatcher().Update<StepProgress, ServiceSideOperationsHistory>(this, (progress, history) =>
        {
            var reportsToBeChanged = history.Ensure(progress.Name);

            var report = reportsToBeChanged.SingleOrDefault(r => r.Id == progress.Id.ToString());

            if (report is null)
            {
                report = new ServiceSideOperationReport();
                reportsToBeChanged.Add(report);
            }
            else if (report.Status is ServiceSideOperationStatus.Finished) // OperationCompleted was entered before, so ignoring the OperationStepProgress
                return;

            report.Name = progress.Name;
            report.Percentage = progress.Percentage;
            report.Step = progress.Step;
            // Status always comes from StepProgress, which is always OnGoing, so a report marked
            // Started becomes OnGoing on its first step message.
            report.Status = progress.Status;
            report.Id = progress.Id;
            report.Context = progress.Context;
            report.Channel = progress.Channel;
            report.Version = progress.Version;
            report.CommercialVersion = progress.CommercialVersion;
            report.RelatedApps = progress.RelatedApps;

            history.Update(report.Name, reportsToBeChanged);
        });

    protected override IObservable<StepProgress> Trigger => _subject;

    public void Read(OperationStepProgress message) => _subject.OnNext(new StepProgress(message));

    public void Read(OperationStepProgressStarted message) => _subject.OnNext(new StepProgress(message));
}

/// <summary>
/// Flattened, read-only snapshot of either step message, with Percentage already converted to a
/// fraction of one.
/// </summary>
internal class StepProgress
{
    public string Name { get; }

    public string Id { get; }

    public double Percentage { get; }

    public OperationStepsEnum Step { get; }

    /// <summary>
    /// Neither constructor sets Status, so every instance reports OnGoing.
    /// </summary>
    public ServiceSideOperationStatus Status { get; } = ServiceSideOperationStatus.OnGoing;

    public DTO.OperationContext Context { get; }

    public string Channel { get; }

    public string Version { get; }

    public string CommercialVersion { get; }

    public IEnumerable<string> RelatedApps { get; }

    public StepProgress(OperationStepProgress message)
    {
        Name = message.App.Name;
        Id = message.Id.ToString();
        // Example: a forward step Validating with 5 of 10 done gives 1 (ServiceStarting) plus 16 ×
        // 0.5, which is 9, and 9 / 100 is 0.09. A ProgressTotal of zero makes the double division
        // yield Infinity or NaN rather than throwing.
        Percentage = StepProgressCalculator.ProgressTo(message.Context, message.StepId, message.ProgressAmount * 1d / message.ProgressTotal) / 100;
        Step = message.StepId;
        Context = message.Context;
        Channel = message.App.Channel;
        Version = message.App.FullVersion;
        CommercialVersion = message.App.CommercialVersion;
        RelatedApps = message.App.Related.Select(r => r.Name);
    }

    public StepProgress(OperationStepProgressStarted message)
    {
        Name = message.App.Name;
        Id = message.Id.ToString();
        // Counts only the steps before StepId, so a step that has just started reports the total
        // of all earlier weights.
        Percentage = StepProgressCalculator.ProgressUntil(message.Context, message.StepId) / 100;
        Step = message.StepId;
        Context = message.Context;
        Channel = message.App.Channel;
        Version = message.App.FullVersion;
        CommercialVersion = message.App.CommercialVersion;
        RelatedApps = message.App.Related.Select(r => r.Name);
    }

    private static class StepProgressCalculator
    {
        /// <summary>
        /// Only the Rollback context selects the backward table; every other context uses the
        /// forward one.
        /// </summary>
        private static Func<DTO.OperationContext, Direction> WorkflowDirection
            => context => context == DTO.OperationContext.Rollback ? Direction.Backward : Direction.Forward;

        private static Dictionary<Direction, IDictionary<OperationStepsEnum, int>> Weights { get; }

        static StepProgressCalculator()
        {
            // Forward weights add up to 100, so ProgressTo at the last step with amount 1 gives
            // 100. Order matters because ProgressUntil sums entries in enumeration order, which
            // here follows insertion.
            var forward = new Dictionary<OperationStepsEnum, int>
            {
                { OperationStepsEnum.ServiceStarting, 1 },
                { OperationStepsEnum.Validating, 16 },
                { OperationStepsEnum.ExtractingZip, 48 },
                { OperationStepsEnum.Checking, 2 },
                { OperationStepsEnum.ExtractingFinished, 2 },
                { OperationStepsEnum.Applying, 14 },
                { OperationStepsEnum.ApplyingFinished, 0 },
                { OperationStepsEnum.Finished, 2 },
                { OperationStepsEnum.Prerequisite, 1 },
                { OperationStepsEnum.BackingUp, 2 },
                { OperationStepsEnum.Unpacking, 4 },
                { OperationStepsEnum.Installing, 2 },
                { OperationStepsEnum.Configuring, 2 },
                { OperationStepsEnum.Removing, 2 },
                { OperationStepsEnum.Purging, 2 },
            };

            // Backward weights also add up to 100: ten entries of 8, plus 7, 5 and two of 4.
            var backward = new Dictionary<OperationStepsEnum, int>
            {
                { OperationStepsEnum.BackupFinished, 8 },
                { OperationStepsEnum.BackupRestoring, 8 },
                { OperationStepsEnum.BackupCanceling, 8 },
                { OperationStepsEnum.MigrationCheck, 8 },
                { OperationStepsEnum.ExpandingArchive, 7 },
                { OperationStepsEnum.Migrated, 4 },
                { OperationStepsEnum.Backingup, 4 },
                { OperationStepsEnum.ServiceStarting, 5 },
                { OperationStepsEnum.Unpacked, 8 },
                { OperationStepsEnum.Preparing, 8 },
                { OperationStepsEnum.PrepareFinished, 8 },
                { OperationStepsEnum.StepStopping, 8 },
                { OperationStepsEnum.Restoring, 8 },
                { OperationStepsEnum.ServiceRunning, 8 },
            };

            Weights = new Dictionary<Direction, IDictionary<OperationStepsEnum, int>>
            {
                { Direction.Forward, forward },
                { Direction.Backward, backward },
            };
        }

        public static double ProgressUntil(DTO.OperationContext context, OperationStepsEnum state)
        {
            var direction = WorkflowDirection(context);

            // Sums weights in table order until it reaches state. If state is missing from the
            // table, TakeWhile never stops, so the full 100 is returned.
            return Weights[direction].TakeWhile(weight => weight.Key != state).Sum(weight => weight.Value);
        }

        public static double ProgressTo(DTO.OperationContext context, OperationStepsEnum state, double amount)
        {
            var direction = WorkflowDirection(context);
            var weights = Weights[direction];

            // Indexing weights[state] throws KeyNotFoundException when the step is absent from the
            // chosen direction's table.
            return ProgressUntil(context, state) + weights[state] * amount;
        }

        private enum Direction
        {
            Forward,
            Backward,
        }
    }
}
