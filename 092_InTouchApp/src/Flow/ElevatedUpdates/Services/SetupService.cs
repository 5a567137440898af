/*
 * Runs the configured service host elevated to apply a batch of pending operations. HostAsAdmin
 * sorts operations by OperationContext into install, update and repair lists. It encodes each
 * operation as a quoted token, builds one "setupAsAdmin" command line, starts the host with the
 * "runas" verb and blocks until it exits. The result is true for exit codes 0, 5 or 6 and false
 * otherwise. The host path is resolved once in the constructor.
 */
using InTouch.DTO;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using InTouch.App.Flow.ElevatedUpdates.Streams.Internal;
using Velnonor.Logging;
using InTouch.Logging;
using Microsoft.Extensions.Configuration;

namespace InTouch.App.Flow.ElevatedUpdates.Services;

internal class SetupService : ISetupService
{
	private readonly ILogger _logger;
	private readonly FileInfo _intouchHost;

	public bool HostAsAdmin(IReadOnlyCollection<ElevatedUpdate> pendingOperations)
	{
		// Each operation becomes one quoted "name|fullVersion|channel" token, for example
		// "App|1.2|main". Operations in any other context, such as Uninstall, match none of the
		// three lists and are left out.
		List<string> installList = pendingOperations.Where(op => op.OperationContext == OperationContext.Default).Select(op => $"\"{Sanitize(op.Info.Name)}|{Sanitize(op.Info.FullVersion)}|{Sanitize(op.Info.Channel)}\"").ToList();
		List<string> updateList = pendingOperations.Where(op => op.OperationContext == OperationContext.NotificationUpdate).Select(op => $"\"{Sanitize(op.Info.Name)}|{Sanitize(op.Info.FullVersion)}|{Sanitize(op.Info.Channel)}\"").ToList();
		List<string> repairList = pendingOperations.Where(op => op.OperationContext == OperationContext.Repair).Select(op => $"\"{Sanitize(op.Info.Name)}|{Sanitize(op.Info.FullVersion)}|{Sanitize(op.Info.Channel)}\"").ToList();
		// With one install A and one repair B, the result is: setupAsAdmin --installs "A|…"
		// --repairs "B|…". An empty list adds no flag at all.
		string args = "setupAsAdmin";
		if (installList.Count > 0)
		{
			args += " --installs " + string.Join(" ", installList);
		}

		if (updateList.Count > 0)
		{
			args += " --updates " + string.Join(" ", updateList);
		}

		if (repairList.Count > 0)
		{
			args += " --repairs " + string.Join(" ", repairList);
		}
			
		try
		{
			Process elevatedSetup = new Process()
			{
				StartInfo = new ProcessStartInfo
				{
					FileName = _intouchHost.FullName,
					WorkingDirectory = _intouchHost.Directory?.FullName ?? string.Empty,
					Arguments = args,
					UseShellExecute = true,
					Verb = "runas" //nesessary to start as admin
				},
			};

			_logger.LogService($"Starting elevated process [{_intouchHost.FullName}] with args [{args}]", nameof(SetupService));
			// A start that reports false returns false without waiting or logging an exit code.
			if (!elevatedSetup.Start())
			{
				return false;
			}

			// Blocks the calling thread for the whole elevated run.
			elevatedSetup.WaitForExit();
			_logger.LogService($"Service host finished with exit code '{elevatedSetup.ExitCode}' for '{args}'", nameof(SetupService));
			return elevatedSetup.ExitCode switch
			{
				0 or 5 or 6 => true,
				_ => false
			};
		}
		catch (Exception e)
		{
			_logger.LogServiceWarn("Unexpected exception while trying to run service host as '" + args + "'", nameof(SetupService), e);
			return false;
		}
	}

	private static string Sanitize(object value)
	{
		// Strips double quotes and backslashes so no value can end its quoted token early. A null
		// value or a null ToString result becomes an empty string.
		return value?.ToString()?.Replace("\"", string.Empty).Replace("\\", string.Empty) ?? string.Empty;
	}

	public SetupService(IConfiguration configuration, ILogger logger)
	{
		this._logger = logger;
		// A relative configured path resolves against the process's current directory. A missing
		// file only logs a warning here, and the failure shows up later when HostAsAdmin tries to
		// start it.
		this._intouchHost = new FileInfo(configuration.GetSection("relativePaths:intouch.service").Value);
		if (!this._intouchHost.Exists)
		{
			this._logger.Warn("Service not found at '" + this._intouchHost.FullName + "'");
		}
	}
}
