/*
 * Event data with no payload that only signals that a task started.
 */
using System;

namespace InTouch.Bootstrap.Services
{
    public class TaskStartedEventArgs : EventArgs
    {
        public TaskStartedEventArgs()
        { }
    }
}
