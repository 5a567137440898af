using System;
using InTouch.DTO;
using InTouch.IPC.DTOs.Definitions;
using Newtonsoft.Json;

namespace InTouch.IPC.DTOs.OperationEvents
{
    /// <summary>
    /// Notification informing that the operation for a specific app just progressed
    /// </summary>
    [Serializable]
    public class OperationStepProgress : BaseOperationReportMessage
    {
        /// <inheritdoc cref="OperationStepProgress" />
        [JsonConstructor]
        public OperationStepProgress(
            App app,
            OperationStepsEnum stepId,
            int step,
            long progressAmount,
            long progressTotal,
            OperationContext context,
            Guid id) : base(app, context, id)
        {
            // StepId names the step while Step is its number; the two are stored independently and
            // are not checked against each other.
            this.StepId = stepId;
            this.Step = step;
            this.ProgressAmount = progressAmount;
            // Neither value is range checked; a total of zero is possible, so a percentage such as
            // 50 of 200 giving 25 must guard against dividing by zero.
            this.ProgressTotal = progressTotal;
        }


        /// <summary>
        /// Identifier of the step in progress
        /// </summary>
        public OperationStepsEnum StepId { get; }
        
        /// <summary>
        /// Current step in progress
        /// </summary>
        public int Step { get; }

        /// <summary>
        /// Amount progressed on the current step
        /// </summary>
        public long ProgressAmount { get; }

        /// <summary>
        /// Total amount of the step
        /// </summary>
        public long ProgressTotal { get; }
    }
}
