/*
 * Runs an action through MediatR with auto updates switched off while it runs. If updates were on,
 * they are disabled, the action runs, and they are enabled again afterwards. They stay off only if
 * the command asks to keep them disabled.
 */
using InTouch.MediatR.Definitions;
using InTouch.Sqlite.MediatR.Queries;
using MediatR;

namespace InTouch.Service.Host.Common;

public class RunActionWithUpdatesDisabledCommand(Func<Task<int>> action, bool disableAutoUpdates) : ICommand<int>
{
	public Func<Task<int>> Action { get; } = action;
	public bool DisableAutoUpdates { get; } = disableAutoUpdates;
}

public class RunActionWithUpdatesDisabledHandler : ICommandHandler<RunActionWithUpdatesDisabledCommand, int>
{
	private readonly IMediator _mediator;

	public RunActionWithUpdatesDisabledHandler(IMediator mediator)
	{
		_mediator = mediator;
	}

	public async Task<int> Handle(RunActionWithUpdatesDisabledCommand request, CancellationToken cancellationToken)
	{
		var autoUpdatesEnable = await _mediator.Send(new UpdatesEnabledQuery(), cancellationToken);
		// The finally block restores the setting even when the action throws.
		try
		{
			if (autoUpdatesEnable)
			{
				await _mediator.Send(new Sqlite.MediatR.Commands.Settings.AutoUpdates.DisableAutoUpdatesCommand(), cancellationToken);
			}

			return await request.Action();
		}
		finally
		{
			// If updates were off to begin with, nothing is sent. For example, with enabled=true
			// and DisableAutoUpdates=true, they are disabled and left off.
			if (autoUpdatesEnable && !request.DisableAutoUpdates)
			{
				await _mediator.Send(new Sqlite.MediatR.Commands.Settings.AutoUpdates.EnableAutoUpdatesCommand(), cancellationToken);
			}
		}
	}
}
