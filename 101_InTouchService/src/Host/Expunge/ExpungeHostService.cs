/*
 * Runs the uninstall as a background service and then stops the application with an exit code. It
 * first asks whether uninstall is allowed. If not, it logs the reason and exits with a code
 * derived from that reason, publishing nothing. Otherwise it publishes a start message and sends
 * the uninstall command. It then publishes a completion message carrying the result and exits with
 * the matching code. Any exception ends in a Failed completion message and the Failed exit code.
 */
using InTouch.Conventions;
using InTouch.DTO;
using InTouch.IPC.Common;
using InTouch.IPC.DTOs.UninstallEvents;
using InTouch.IPC.Publisher.Abstractions;
using InTouch.Logging;
using InTouch.Workflows.MediatR.Commands;
using InTouch.Workflows.MediatR.Queries;
using Velnonor.Logging;
using MediatR;
using Microsoft.Extensions.Hosting;

namespace InTouch.Service.Host.Expunge;

public class ExpungeHostService : BackgroundService
{
	private readonly ILogger _logger;
	private readonly IMediator _mediator;
	private readonly IHostApplicationLifetime _applicationLifetime;
	private readonly IMessagePublisher _reporter;

	public ExpungeHostService(
		ILogger logger,
		IMediator mediator,
		IMessagePublisherFactory reporterFactory,
		IHostApplicationLifetime applicationLifetime)
	{
		_logger = logger;
		_mediator = mediator;
		_reporter = reporterFactory.GetOrCreateMessagePublisher(Broadcast.HostName);
		_applicationLifetime = applicationLifetime;
	}

	protected override async Task ExecuteAsync(CancellationToken stoppingToken)
	{
		try
		{
			var validateExpunge = await _mediator.Send(new ValidateInTouchUninstallQuery(), stoppingToken);

			if (validateExpunge != ValidateInTouchUninstallResult.CanExpunge)
			{
				await CannotUninstallAsync(validateExpunge);
				return;
			}

			await CanUninstall(stoppingToken);
		}
		catch (Exception ex)
		{
			_logger.LogExpungeError($"{InTouchService.ShortName} uninstall failed unexpectedly with exception", ex);
			await PublishAndTerminateAsync((int)HostExitCodeExtensions.ConvertToExpungeHostExitCode(OperationExitCodeEnum.Failed),
				new SystemUninstallCompleted(OperationExitCodeEnum.Failed));
		}
	}

	/// <summary>
	/// The payload is published before the application is stopped, so the message goes out before
	/// shutdown begins.
	/// </summary>
	private async Task PublishAndTerminateAsync<T>(int terminateCode, T? publishPayload = null) where T : class
	{
		if (publishPayload != null)
		{
			await _reporter.PublishAsync(publishPayload);
		}

		Program.StopApplication(_applicationLifetime, terminateCode);
	}

	private async Task CanUninstall(CancellationToken stoppingToken)
	{
		await _reporter.PublishAsync(new SystemUninstallStarted());

		var command = new UninstallInTouch.Command();

		var operationResult = await _mediator.Send(command, stoppingToken);

		var exitCode = operationResult.ExitCode;

		// A non-success result is only logged here; it is still reported and converted to an exit
		// code below.
		if (exitCode != OperationExitCodeEnum.Success)
		{
			_logger.LogExpungeError($"{InTouchService.ShortName} uninstall failed with reason {exitCode}", null);
		}

		await PublishAndTerminateAsync(
			(int)HostExitCodeExtensions.ConvertToExpungeHostExitCode(exitCode),
			new SystemUninstallCompleted(exitCode));
	}

	private async Task CannotUninstallAsync(ValidateInTouchUninstallResult validationResult)
	{
		_logger.LogExpunge($"{InTouchService.ShortName} cannot be uninstalled with reason {validationResult}");

		// object only fills the type parameter; the null payload means nothing is published.
		await PublishAndTerminateAsync<object>(
			(int)HostExitCodeExtensions.ConvertToExpungeHostExitCode(validationResult),
			null);
	}
}
