/*
 * Event data for a finished task: its TaskResult plus extra string parameters, both set once in
 * the constructor.
 */
using System;

namespace InTouch.Bootstrap.Services
{
    public class TaskCompleteEventArgs : EventArgs
    {
        public TaskResult Result { get; }
        
        public string[] ExtraParameters { get; }

        public TaskCompleteEventArgs(TaskResult result, string[] extraParameters)
        {
            Result = result;
            ExtraParameters = extraParameters;
        }
    }
}
