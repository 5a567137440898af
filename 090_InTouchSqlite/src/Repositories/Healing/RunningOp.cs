/*
 * Immutable record of a running operation's app, version, channel and operation context.
 * RunningInstallation and RunningStage extend it, each adding a status.
 */
using System;
using InTouch.DTO;

namespace InTouch.Sqlite.Repositories.Healing
{
    public class RunningOp
    {
        public RunningOp(string app, string version, string channel, OperationContext context)
        {
            App = app;
            Version = version;
            Channel = channel;
            Context = context;
        }

        public string App { get; }

        public string Version { get; }

        public string Channel { get; }

        public OperationContext Context { get; }
    }
}
