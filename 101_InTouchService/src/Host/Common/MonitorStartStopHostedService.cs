/*
 * Records the host's start and stop in Application Insights. StartAsync and StopAsync each open a
 * request operation, and the lifetime's started and stopped signals close them. Each operation's
 * duration therefore spans startup or shutdown. Events and log lines mark every phase. The
 * callbacks dispose operations created by StartAsync and StopAsync, so those must run before the
 * matching lifetime signal fires.
 */
using Microsoft.ApplicationInsights;
using Microsoft.ApplicationInsights.DataContracts;
using Microsoft.ApplicationInsights.Extensibility;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;

namespace InTouch.Service.Host.Common;

internal class MonitorStartStopHostedService : IHostedService
{
	private readonly ILogger _logger;
	private readonly IHostApplicationLifetime _appLifetime;
	private readonly TelemetryClient _telemetry;

	private IOperationHolder<RequestTelemetry>? _startAppOperation;
	private IOperationHolder<RequestTelemetry>? _stopAppOperation;

	public MonitorStartStopHostedService(
		ILogger<MonitorStartStopHostedService> logger,
		IHostApplicationLifetime appLifetime,
		TelemetryClient telemetry)
	{
		_logger = logger;
		_appLifetime = appLifetime;
		_telemetry = telemetry;
	}

	public Task StartAsync(CancellationToken cancellationToken)
	{
		_startAppOperation = _telemetry.StartOperation<RequestTelemetry>("StartApplication");

		_logger.LogInformation("MonitorStartStopHostedService: StartAsync has been called.");

		_telemetry.TrackEvent("Application Starting");

		// These callbacks run later, when the lifetime raises its started, stopping and stopped
		// signals.
		_appLifetime.ApplicationStarted.Register(OnStarted);
		_appLifetime.ApplicationStopping.Register(OnStopping);
		_appLifetime.ApplicationStopped.Register(OnStopped);

		return Task.CompletedTask;
	}

	public Task StopAsync(CancellationToken cancellationToken)
	{
		_stopAppOperation = _telemetry.StartOperation<RequestTelemetry>("StopApplication");

		_telemetry.TrackEvent("Application Stopped");

		_logger.LogInformation("Application StopAsync has been called.");

		return Task.CompletedTask;
	}

	private void OnStarted()
	{
		// Ends the StartApplication operation, so its duration covers the time from StartAsync
		// until the host has started.
		_startAppOperation!.Dispose();

		_telemetry.TrackEvent("Application Started");

		_logger.LogInformation("Application OnStarted has been called.");
	}

	private void OnStopping()
	{
		_telemetry.TrackEvent("Application Stopping");

		_logger.LogInformation("Application OnStopping has been called.");
	}

	private void OnStopped()
	{
		// Relies on StopAsync having run first. Disposing ends the StopApplication operation.
		_stopAppOperation!.Dispose();

		_telemetry.TrackEvent("Application Stopping");

		_logger.LogInformation("Application OnStopped has been called.");
	}
}
