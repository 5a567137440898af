/*
 * Repair request naming an app and, optionally, a version and a channel.
 */
using InTouch.MediatR.Definitions;

namespace InTouch.Workflows.MediatR.Queries;

public class ValidateRepairQuery(string app, string version, string channel) : IQuery<ValidateRepairResult>
{
    public string App { get; } = app;
    public string Version { get; } = version;
    public string Channel { get; } = channel;
}
