/*
 * Carries what is needed to schedule an application with arguments, with an Id generated per
 * request, a timeout, a cancellation token and a hook that can edit the TaskDefinition.
 */
using System.IO;
using System.Reactive.Subjects;
using System.Security.Principal;
using System.Threading;
using Flow.Reactive.Streams.Ephemeral.Commands;
using Microsoft.Win32.TaskScheduler;

namespace InTouch.TaskScheduling.Commands;

internal class ScheduleTaskRequest : Command
{
    public Guid Id { get; } = Guid.NewGuid();
    public FileInfo App { get; set; }
    public string Args { get; set; }
    public TimeSpan Timeout { get; set; }
    public CancellationToken CancellationToken { get; set; }

    /// <summary>
    /// Defaults to a no-op, so a request that sets nothing leaves the TaskDefinition as it is.
    /// </summary>
    public virtual Action<TaskDefinition> UserConfig { get; set; } = (_) => { };

    public override bool Trace => true;
}
