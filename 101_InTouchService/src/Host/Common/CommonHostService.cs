/*
 * Runs as the main background host service. On start it starts the broker watcher and migrates the
 * database, then hands over to ExecuteAsync. ExecuteAsync wires recovery for unhandled flow
 * errors, sends a library update command and logs bootstrap details. It then checks that the
 * persisted catalog request JSON file can be read. A file that fails to deserialize, or that
 * deserializes to null, is renamed with a tick suffix so the application can move on.
 */
using System.Reactive.Linq;
using InTouch.Conventions;
using InTouch.DTO;
using InTouch.IPC.Common;
using InTouch.IPC.DTOs.ApplicationEvents;
using InTouch.IPC.Publisher.Abstractions;
using InTouch.Logging;
using InTouch.Service.Flow.Messaging;
using InTouch.Sqlite.Services;
using InTouch.Workflows.Flow.Library.Commands;
using Velnonor.Logging;
using Flow.Reactive;
using Flow.Reactive.Streams.Persisted.Json;
using Microsoft.Extensions.Hosting;
using Newtonsoft.Json;
using IReporter = InTouch.IPC.Publisher.Abstractions.IMessagePublisher;

namespace InTouch.Service.Host.Common;

public class CommonHostService(
	ILogger logger,
	IContextMigrator contextMigrator,
	IFlow flow,
	ISystemDetails systemDetails,
	IMessagingBrokerWatcher messagingBrokerWatcher,
	IMessagePublisherFactory messagePublisherFactory) : BackgroundService
{
	private readonly ILogger _logger = logger;
	private readonly IFlow _flow = flow;
	private readonly ISystemDetails _systemDetails = systemDetails;
	private readonly IContextMigrator _contextMigrator = contextMigrator;
	private readonly IMessagingBrokerWatcher _messagingBrokerWatcher = messagingBrokerWatcher;
	/// <summary>
	/// Publisher for the host broadcast channel, used here to announce a reboot after a flow
	/// failure.
	/// </summary>
	private readonly IReporter _messageReporter = messagePublisherFactory.GetOrCreateMessagePublisher(Broadcast.HostName);

	/// <summary>
	/// Order matters: the broker watcher starts and the database is migrated before the flow is
	/// sent any command, and before the hosted services registered after this one start.
	/// </summary>
	public override async Task StartAsync(CancellationToken cancellationToken)
	{
		_messagingBrokerWatcher.Start();

		await _contextMigrator.Migrate();

		await base.StartAsync(cancellationToken);
	}

	protected override async Task ExecuteAsync(CancellationToken stoppingToken)
	{
		// On each unhandled flow error, the error is logged, the flow is restarted and a
		// SystemReboot message is published. Wait blocks the callback until the message is
		// published, and throws if the stopping token is cancelled first.
		_flow.UnhandledException.Subscribe(ex =>
		{
			_logger.Error(ex);

			_flow.Start();

			_messageReporter.PublishAsync(new SystemReboot()).Wait(stoppingToken);
		});

		// Subscribing is what sends the command; the result and any error are ignored.
		_flow.Send(new UpdateLibraryCommand()).Subscribe(_ => { }, _ => { });

		_logger.LogBootstrap("Launching " + GetType().Name + " with args: " + string.Join(" ", Environment.GetCommandLineArgs()));

		var lastReboot = _systemDetails.LastReboot();

		_logger.LogBootstrap($"Last system reboot {lastReboot}");

		VerifyFlowPersistenceIntegrity();
	}

	private void VerifyFlowPersistenceIntegrity()
	{
		VerifyStreamIntegrity<CatalogRequest>();
	}

	private void RenameAndLog<TStreamData>(FileSystemInfo originalFile, Exception? e) where TStreamData : JsonStreamData
	{
		// The tick suffix keeps backup names distinct across runs, e.g.
		// CatalogRequest.json_<ticks>.
		var backupFilePath = $"{originalFile.FullName}_{DateTime.UtcNow.Ticks}";

		File.Move(originalFile.FullName, backupFilePath);

		var logMsg = e != null
			? $"Could not deserialize '{originalFile.FullName}'. Moving it to backup file '{backupFilePath}' so application can move on."
			: $"Deserialization of {nameof(TStreamData)} returned default data. We're moving persistence to backup file '{backupFilePath}'  so application can move on.";
		_logger.LogBootstrapError(logMsg, e);
	}

	private void VerifyStreamIntegrity<TStreamData>() where TStreamData : JsonStreamData
	{
		// The path is built from CatalogRequest, the only type this method is called with.
		var file = new FileInfo(Path.Combine(InTouchEnvironment.FlowCacheFolder.FullName, $"{nameof(CatalogRequest)}.json"));

		if (!file.Exists)
		{
			_logger.Debug("TStreamData file not found at " + file.FullName);
			return;
		}

		try
		{
			// JSON text of null deserializes to null, so that case is moved aside as well.
			if (JsonConvert.DeserializeObject<TStreamData>(File.ReadAllText(file.FullName)) == null)
			{
				RenameAndLog<TStreamData>(file, null);
			}
		}
		catch (Exception e)
		{
			// Read errors and malformed JSON move the file aside too, with the exception logged.
			RenameAndLog<TStreamData>(file, e);
		}
	}
}
