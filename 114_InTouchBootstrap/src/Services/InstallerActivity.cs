/*
 * Immutable pairing of one acquisition task and one execution task with a name delegate. The
 * delegate runs on each call, so the name is computed when read rather than fixed at construction.
 */
using System;
using InTouch.Bootstrap.Services.Tasks;

namespace InTouch.Bootstrap.Services
{
    public class InstallerActivity
    {
        public InstallerActivity(Func<string> getGetNameLocalized, IAcquisitionTask acquisitionTask,
            IExecutionTask executionTask)
        {
            GetNameLocalized = getGetNameLocalized;
            AcquisitionTask = acquisitionTask;
            ExecutionTask = executionTask;
        }

        public Func<string> GetNameLocalized { get; }
        public IAcquisitionTask AcquisitionTask { get; }

        public IExecutionTask ExecutionTask { get; }
    }
}
