/*
 * Carries the new update timeout value that SetUpdateTimeoutCommandHandler writes into settings.
 */
using System;
using InTouch.MediatR.Definitions;

namespace InTouch.Sqlite.MediatR.Commands.Settings.UpdateTimeout;

public class SetUpdateTimeoutCommand(TimeSpan updatedTimeout) : ICommand
{
    public TimeSpan UpdatedTimeout { get; } = updatedTimeout;
}
