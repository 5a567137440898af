using System;
using InTouch.DTO;
using InTouch.IPC.DTOs.Definitions;
using Newtonsoft.Json;

namespace InTouch.IPC.DTOs.OperationEvents
{
    /// <summary>
    /// Notification informing that the operation stepped forward
    /// </summary>
    [Serializable]
    public class OperationStepProgressStarted : BaseOperationReportMessage
    {
        /// <inheritdoc cref="OperationStepProgressStarted" />
        [JsonConstructor]
        public OperationStepProgressStarted(
            App app,
            OperationStepsEnum stepId,
            int step,
            int totalSteps,
            OperationContext context,
            Guid id) : base(app, context, id)
        {
            // Step is not checked against TotalSteps, so a sender can report step 5 of 3.
            this.StepId = stepId;
            this.Step = step;
            // With a total of 4, a step of 2 means half the steps are done, if steps count from 1.
            this.TotalSteps = totalSteps;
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
        /// Total steps that are to be conducted
        /// </summary>
        public int TotalSteps { get; }
    }
}
