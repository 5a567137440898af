/*
 * Base command for an installation operation on one app, carrying the app, channel, version,
 * commercial version, related apps and operation context that the handler copies into each
 * OperationReport. Tracing is switched on for every such command.
 */
using System.Collections.Generic;
using Flow.Reactive.Streams.Ephemeral.Commands;
using InTouch.DTO;
using InTouch.IPC.DTOs.OperationEvents;

namespace InTouch.App.Flow.Operations.Commands;

internal abstract class OperationCommand : Command
{
    public override bool Trace => true;
    public string App { get; }
    public string Channel { get; }
    public string Version { get; }
    public string CommercialVersion { get; set; }
    public IEnumerable<string> RelatedApps { get; }
    public OperationContext Context { get; }

    public OperationCommand(string app, string channel, string version, string commercialVersion, IEnumerable<string> relatedApps, OperationContext context)
    {
        App = app;
        Channel = channel;
        Version = version;
        Context = context;
        // CommercialVersion is the only property with a public setter, so it can still be changed
        // after the command is built.
        CommercialVersion = commercialVersion;
        RelatedApps = relatedApps;
    }
}
