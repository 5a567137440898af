/*
 * Handles an install command in two phases. First it installs the manifest's version through the
 * installation state machine, then it stages that version through the staging state machine,
 * moving to staging only when the install phase reports Success. Each phase first checks the
 * database through MediatR queries and is skipped, counting as Success, when nothing needs doing.
 * Both phases hand their state machine result to one shared result handler, each with its own
 * exit-code mapper. When the manifest names the service itself, staging is instead run by an
 * external switcher executable, whose exit code decides the result.
 */
using InTouch.DTO;
using InTouch.Workflows.Services.Processes;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using Velnonor.Logging;
using InTouch.Conventions;
using InTouch.Domain;
using InTouch.IPC.DTOs.OperationEvents;
using InTouch.Logging;
using InTouch.MediatR.Definitions;
using InTouch.Sqlite.MediatR.Queries;
using InTouch.Sqlite.Repositories.Staging;
using InTouch.Workflows.MediatR.CommandHandlers;
using InTouch.Workflows.Services.Configurations;
using InTouch.Workflows.StateMachine;
using MediatR;
using System;
using System.Linq;

namespace InTouch.Workflows.MediatR.Commands;

public class InstallCommandHandler : ICommandHandler<InstallCommand, OperationResult>
{
	private readonly IMediator _mediatR;
	private readonly IStateMachineFactory _stateMachineFactory;
	private readonly ILogger _logger;
	private readonly IProvideWorkflowConfigurations _configurationsProvider;
	private readonly IProcessLauncher _processLauncher;
	/// <summary>
	/// Turns a finished state machine run into an OperationResult; the install and staging phases
	/// each pass their own exit-code mapper.
	/// </summary>
	private readonly IStateMachineExecutionResultHandler _stateMachineExecutionResultHandler;

	public async Task<OperationResult> Handle(InstallCommand command, CancellationToken cancellationToken)
	{
		// A skipped install returns Success, so staging is still checked for a version that is
		// already installed; any other install code stops here and is returned unchanged.
		OperationResult installResult = await TryInstallVersion(command, cancellationToken);
		return installResult.ExitCode != OperationExitCodeEnum.Success
			? installResult
			: await TryStageChannel(command, cancellationToken);
	}

	public InstallCommandHandler(IMediator mediatR,
		IStateMachineFactory stateMachineFactory,
		ILogger logger,
		IProvideWorkflowConfigurations configurationsProvider,
		IProcessLauncher processLauncher,
		IStateMachineExecutionResultHandler stateMachineExecutionResultHandler)
	{
		_mediatR = mediatR;
		_stateMachineFactory = stateMachineFactory;
		_logger = logger;
		_configurationsProvider = configurationsProvider;
		_processLauncher = processLauncher;
		_stateMachineExecutionResultHandler = stateMachineExecutionResultHandler;
	}

	private async Task<OperationResult> TryInstallVersion(InstallCommand command, CancellationToken cancellationToken)
	{
		// Skipping is not an error: an installed version whose related-app requirements hold
		// yields Success without running the machine.
		if (!await ShouldExecuteInstallation(command, cancellationToken))
		{
			return new OperationResult(OperationExitCodeEnum.Success);
		}

		StateMachineExecutionResult<InstallationStatus> executionResult = await ExecuteInstallation(command, cancellationToken);
		return _stateMachineExecutionResultHandler.Handle(command, executionResult, new InstallationOperationExitCodeEnumMapper(), cancellationToken);
	}

	private async Task<bool> ShouldExecuteInstallation(InstallCommand command, CancellationToken cancellationToken)
	{
		InstallationStatus installationStatus = await _mediatR.Send(new InstallationStatusQuery(command.Payload.Manifest.Name, command.Payload.Manifest.FullVersionName), cancellationToken);
		bool notInstalled = installationStatus != InstallationStatus.FilesInstalled;

		bool appRelatedRequirementsFulfilled = await _mediatR.Send(new RelatedAppsRequirementsFulfilledQuery(command.Payload.Manifest.Name, command.Payload.Manifest.FullVersionName), cancellationToken);
		bool notRelatedReqFulfilled = !appRelatedRequirementsFulfilled;

		// Both queries always run. Installation is needed when the status is not FilesInstalled or
		// when the related-app requirements are not fulfilled, so a version whose files are
		// installed is still reinstalled if its related-app requirements fail.
		return notInstalled || notRelatedReqFulfilled;
	}

	private async Task<StateMachineExecutionResult<InstallationStatus>> ExecuteInstallation(InstallCommand command, CancellationToken cancellationToken)
	{
		IStateMachineFor<InstallationStatus> installationStateMachine = _stateMachineFactory.CreateInstallationMachine(command.Payload);
		return await installationStateMachine.ProgressUntilCompletion(cancellationToken: cancellationToken);
	}

	private async Task<OperationResult> TryStageChannel(InstallCommand command, CancellationToken cancellationToken)
	{
		// stagedVersion is the first staged entry for the app, or null, and is reused below as the
		// previous version handed to the switcher.
		if (!ShouldExecuteStaging(command, cancellationToken, out Sqlite.Repositories.Staging.StagingResume stagedVersion))
		{
			return new OperationResult(OperationExitCodeEnum.Success);
		}

		if (IsInTouchAutoUpdate(command))
		{
			return RunStagingInNewProcess(command.Payload, stagedVersion?.Version);
		}

		StateMachineExecutionResult<StageStatus> executionResult = await ExecuteStaging(command, cancellationToken);
		return _stateMachineExecutionResultHandler.Handle(command, executionResult, new StageOperationExitCodeEnumMapper(), cancellationToken);
	}

	private bool ShouldExecuteStaging(InstallCommand command, CancellationToken cancellationToken, out Sqlite.Repositories.Staging.StagingResume stagedVersion)
	{
		// Blocks on the query and keeps only the first staged entry for the app. Staging is
		// skipped only when that entry exists and matches both the manifest's version and channel;
		// e.g. a staged 1.0 on beta against a manifest for 1.0 on stable still stages.
		IEnumerable<StagingResume> stagedAppsResult = _mediatR.Send(new StagedAppsListQuery(command.Payload.Manifest.Name), cancellationToken).Result;
		stagedVersion = stagedAppsResult.FirstOrDefault();
		bool isNotStaged = stagedVersion == null;
		bool versionIsNotStaged = isNotStaged || !stagedVersion.Version.Equals(command.Payload.Manifest.FullVersionName);
		bool channelIsNotStaged = isNotStaged || !stagedVersion.Channel.Equals(command.Payload.Manifest.Channel);
		return versionIsNotStaged || channelIsNotStaged;
	}

	private async Task<StateMachineExecutionResult<StageStatus>> ExecuteStaging(InstallCommand command, CancellationToken cancellationToken)
	{
		IStateMachineFor<StageStatus> stagingStateMachine = _stateMachineFactory.CreateStagingMachine(command.Payload);
		return await stagingStateMachine.ProgressUntilCompletion(cancellationToken: cancellationToken);
	}

	private static bool IsInTouchAutoUpdate(InstallCommand command)
	{
		// Compares the manifest name to the service's short name, ignoring case under the
		// invariant culture.
		return command.Payload.Manifest.Name.Equals(InTouchService.ShortName, StringComparison.InvariantCultureIgnoreCase);
	}

	private OperationResult RunStagingInNewProcess(WorkflowPayload payload, string stagedVersion)
	{
		// The switcher path is resolved relative to the directory of the executing assembly, and
		// the switcher's own folder becomes the working directory.
		string switcherExe = Path.GetFullPath(Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) ?? throw new NullReferenceException("Failed to load Root path"), _configurationsProvider.SwitcherRelativePath));
		string switcherExeFolder = Path.GetDirectoryName(switcherExe);
		// The previous-version switch is added only for a non-blank staged version, with a leading
		// space so it joins the string. E.g. name App, version 1.2, channel beta and staged 1.1
		// give: --app "App" --version "1.2" --channel "beta" --guid <id> --previousversion "1.1".
		var previousVersion = string.IsNullOrWhiteSpace(stagedVersion) ? string.Empty : $" --previousversion {QuoteArgument(stagedVersion)}";
		var arguments = $"--app {QuoteArgument(payload.Manifest.Name)} --version {QuoteArgument(payload.Manifest.FullVersionName)} --channel {QuoteArgument(payload.Manifest.Channel)} --guid {payload.Id}{previousVersion}";

		(int processExitCode, string processStandardOutput) = _processLauncher.NewProcessUsingShell(switcherExe, arguments, switcherExeFolder);
		if (processExitCode is 0 or -532462766) // Why `-532462766` cmd code? https://stackoverflow.com/a/60894952
		{
			return new OperationResult(OperationExitCodeEnum.Success);
		}

		// Any other exit code is logged together with the captured standard output and reported as
		// GeneralInstallationError.
		_logger.LogServiceError($"Unexpected error while running update in new switcher process \n exit code {processExitCode}\n {processStandardOutput}", nameof(InstallCommandHandler));
		return new OperationResult(OperationExitCodeEnum.GeneralInstallationError);
	}

	private static string QuoteArgument(string value)
	{
		// Quotes one argument for a Windows command line. Backslashes just before a double quote
		// are doubled and the quote is escaped, and trailing backslashes are doubled so they don't
		// escape the closing quote. E.g. a"b becomes "a\"b", C:\dir\ becomes "C:\dir\\", and null
		// becomes "".
		string escaped = Regex.Replace(value ?? string.Empty, @"(\\*)""", @"$1$1\""");
		escaped = Regex.Replace(escaped, @"(\\+)$", "$1$1");
		return $"\"{escaped}\"";
	}
}
