/*
 * Repairs an installed app. The handler asks the stage repository for the versions to repair, and
 * for each one it fetches the manifest, stops the app's Windows service if the version is loaded,
 * refuses while processes run from the app's installation or repository folder, and then reruns
 * the installation state machine in the Repair context. Results are collected per version. With no
 * versions the repair succeeds; when none succeeds, a failure code is returned. Otherwise the
 * matching staged entry is staged again, but only if its own version's installation repair
 * succeeded, and that repair's manifest is reused.
 */
using InTouch.DataServicesClient.DTOs.Manifests;
using InTouch.Domain;
using InTouch.IPC.DTOs.OperationEvents;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Velnonor.Logging;
using InTouch.Conventions;
using InTouch.DataServicesClient.MediatR.Queries;
using InTouch.DTO;
using InTouch.FilesManagement.Services.Monitor;
using InTouch.Logging;
using InTouch.MediatR.Definitions;
using InTouch.Sqlite.MediatR.Queries;
using InTouch.Sqlite.Repositories.Applications;
using InTouch.Sqlite.Repositories.Staging;
using InTouch.Workflows.Extensions;
using InTouch.Workflows.Services.WindowsService;
using InTouch.Workflows.StateMachine;
using MediatR;
using Installation = (string Version, string Channel, bool IsLoaded);

namespace InTouch.Workflows.MediatR.Commands
{
	/// <summary>
	/// Groups the repair command with its handler.
	/// </summary>
	public class Repair
	{
		/// <summary>
		/// The base manifest carries only the name, version and channel. Repairs always run in the
		/// Repair context, without checking for the latest related versions.
		/// </summary>
		public class Command : AppWorkflowCommand
		{
			public string App { get; }

			public string Version { get; }

			public string Channel { get; }

			/// <summary>
			/// Passed into the installation payload of each repaired version; the staging payload
			/// does not carry it.
			/// </summary>
			public bool RepairRelatedApps { get; }

			/// <summary>
			/// Only name, version and channel are set on this manifest; the handler fetches the
			/// full manifest for each version later.
			/// </summary>
			public Command(string app, string version, string channel, Guid parentId, string cache, bool repairRelatedApps, CancellationTokenSource parentCancellation)
				: base(new Manifest { Name = app, FullVersionName = version, Channel = channel }, OperationContext.Repair, parentId, cache, parentCancellation, checkLatestRelated: false)
			{
				App = app;
				Version = version;
				Channel = channel;
				RepairRelatedApps = repairRelatedApps;
			}
		}

		public class CommandHandler : ICommandHandler<Command, OperationResult>
		{
			private readonly IStageRepository _stageRepository;
			private readonly ILogger _logger;
			private readonly IMediator _mediatR;
			private readonly IStateMachineFactory _stateMachineFactory;
			private readonly IApplicationRepository _applicationRepository;
			private readonly IWindowsServiceConfiguratorFactory _windowsServiceConfiguratorFactory;
			/// <summary>
			/// Reports whether a process is running inside a folder, with the given paths excluded.
			/// </summary>
			private readonly IRunningProcessesCheckerInFolder _folderProcessCheckerRunning;

			public async Task<OperationResult> Handle(Command payload, CancellationToken cancellationToken)
			{
				// Keyed by version string; e.g. repairing 1.0 and 2.0 gives two entries, each
				// holding its exit code and the manifest it used.
				Dictionary<string, (OperationExitCodeEnum OperationExitCode, Manifest Manifest)> repairResults = await RepairInstalledVersions(payload, cancellationToken);
				bool isAnyVersionRepaired = repairResults.Any();

				if (!isAnyVersionRepaired)
				{
					return new OperationResult(OperationExitCodeEnum.Success);
				}

				// Once any version succeeds, failures of other versions no longer affect the
				// outcome, which then comes from the staging repair alone. If none succeeded, the
				// first failed entry in dictionary enumeration order supplies the code.
				bool isAnyVersionSucceededToBeRepaired = repairResults.Any(r => r.Value.OperationExitCode == OperationExitCodeEnum.Success);
				bool isNoVersionRepaired = !isAnyVersionSucceededToBeRepaired;

				if (isNoVersionRepaired)
				{
					return new OperationResult(repairResults.First(r => r.Value.OperationExitCode != OperationExitCodeEnum.Success).Value.OperationExitCode);
				}

				return await RepairStaging(payload, repairResults, cancellationToken);
			}

			public CommandHandler(IStageRepository stageRepository, ILogger logger, IMediator mediatR, IStateMachineFactory stateMachineFactory, IApplicationRepository applicationRepository, IWindowsServiceConfiguratorFactory windowsServiceConfiguratorFactory, IRunningProcessesCheckerInFolder folderProcessCheckerRunning)
			{
				_stageRepository = stageRepository;
				_logger = logger;
				_mediatR = mediatR;
				_stateMachineFactory = stateMachineFactory;
				_applicationRepository = applicationRepository;
				_windowsServiceConfiguratorFactory = windowsServiceConfiguratorFactory;
				_folderProcessCheckerRunning = folderProcessCheckerRunning;
			}

			private async Task<Dictionary<string, (OperationExitCodeEnum OperationExitCode, Manifest Manifest)>> RepairInstalledVersions(Command payload, CancellationToken cancellationToken)
			{
				var repairResults = new Dictionary<string, (OperationExitCodeEnum OperationExitCode, Manifest Manifest)>();

				if (!TryRetrieveVersionsToRepair(payload, out ICollection<Installation> installedVersions))
				{
					return repairResults;
				}

				// Versions are repaired one after another. Dictionary.Add throws on a duplicate
				// key, so each version may come back from the repository at most once.
				foreach (Installation installation in installedVersions)
				{
					(string version, string _, bool isLoaded) = installation;
					(OperationExitCodeEnum operationExitCode, Manifest manifest) = await RepairInstallation(payload, cancellationToken, installation);
					repairResults.Add(version, (operationExitCode, manifest));
				}

				return repairResults;
			}

			private bool TryRetrieveVersionsToRepair(Command payload, out ICollection<Installation> installedVersions)
			{
				installedVersions = _stageRepository.GetVersionToRepair(payload.App, payload.Version);

				if (installedVersions.Any())
				{
					return true;
				}

				_logger.LogServiceWarn($"Can't repair {payload.App} as there aren't any installed versions.", nameof(Repair));
				return false;
			}

			private async Task<(OperationExitCodeEnum ExitCode, Manifest Manifest)> RepairInstallation(Command payload, CancellationToken cancellationToken, Installation installation)
			{
				(string version, string channel, bool isLoaded) = installation;

				// Without a manifest the version fails with GeneralInstallationError and a null
				// manifest.
				if (!TryGetManifest(payload.App, version, channel, payload.Payload.Cache, cancellationToken, out Manifest manifest))
				{
					return (OperationExitCodeEnum.GeneralInstallationError, null);
				}

				// The service is stopped only for a loaded installation whose manifest type is a
				// Windows service type. If stopping fails, the version fails before any process
				// check or repair and keeps its manifest.
				if (isLoaded && _windowsServiceConfiguratorFactory.IsWindowsServiceType(manifest.Type))
				{
					if (_windowsServiceConfiguratorFactory.GetConfigurator(manifest.Type).StopService(manifest.Name, manifest.Properties))
					{
						_logger.LogService($"Windows service stopped successfully for {payload.App}.", nameof(Repair));
					}
					else
					{
						_logger.LogService($"Failed to stop windows service for {payload.App}.", nameof(Repair));
						return (OperationExitCodeEnum.FailedToStopWindowsServiceError, manifest);
					}
				}

				// For the InTouch app (ignoring case) nothing is excluded; for other apps, the
				// executable paths of their Windows services are passed as exclusions to the
				// running-process checks.
				ICollection<string> appExclusionList = "InTouch".Equals(payload.App, StringComparison.InvariantCultureIgnoreCase)
					? new List<string>()
					: _applicationRepository.GetExecutablePathsForWindowsServices(payload.App);

				// Any stops at the first true check, so the repository folder is checked only when
				// the installation folder shows no running process; either hit fails the version
				// with ProcessIsStillRunningError.
				if ((new Func<string, ICollection<string>, bool>[] {
							(app, exclusions) => CheckIfAppIsRunningWhenStartedFromAppInstallationFolder(app, exclusions),
							(app, exclusions) => CheckIfAppIsRunningWhenStartedFromAppRepositoryFolder(app, exclusions) })
					.Any(checkFunc => checkFunc.Invoke(payload.App, appExclusionList)))
				{
					return (OperationExitCodeEnum.ProcessIsStillRunningError, manifest);
				}

				StateMachineExecutionResult<InstallationStatus> executionResult = await ExecuteRepair(payload, cancellationToken, manifest);

				if (executionResult.IsSuccess)
				{
					return (OperationExitCodeEnum.Success, manifest);
				}

				// A failed run with cancellation requested is reported as a timeout; other
				// failures map the state the machine stopped on to an exit code. Both failure
				// paths drop the manifest, which the staging repair only reads when the exit code
				// is Success.
				if (cancellationToken.IsCancellationRequested)
				{
					return (OperationExitCodeEnum.FailedByTimeoutError, null);
				}

				_logger.LogServiceError($"Unexpected failure of {payload.App} {version} repair on {executionResult.StoppedOn.State}", nameof(Repair));
				return (executionResult.StoppedOn.State.ToOperationExitCodeEnum(), null);
			}

			private bool CheckIfAppIsRunningWhenStartedFromAppInstallationFolder(string app, ICollection<string> exclusions)
			{
				string appInstallationFolder = InTouchEnvironment.AppInstallationFolder(app);
				return _folderProcessCheckerRunning.IsAnyProcessRunning(appInstallationFolder, exclusions);
			}

			private bool CheckIfAppIsRunningWhenStartedFromAppRepositoryFolder(string app, ICollection<string> exclusions)
			{
				string appInstallationFolder = InTouchEnvironment.AppRepositoryFolder(app);
				return _folderProcessCheckerRunning.IsAnyProcessRunning(appInstallationFolder, exclusions);
			}

			private bool TryGetManifest(string app, string version, string channel, string cachePath, CancellationToken cancellationToken, out Manifest manifest)
			{
				// Blocks on the manifest query; a null result means no manifest was found for that
				// app, version, channel and cache path.
				manifest = _mediatR.Send(new GetManifestQuery(app, version, channel, cachePath), cancellationToken).Result;
				return manifest != null;
			}

			private async Task<StateMachineExecutionResult<InstallationStatus>> ExecuteRepair(Command payload, CancellationToken cancellationToken, Manifest manifest)
			{
				// Built from the fetched manifest rather than the command's bare one. It keeps the
				// command's context, id, cancellation source and check-latest flag, and adds the
				// RepairRelatedApps flag.
				IStateMachineFor<InstallationStatus> installationStateMachine = _stateMachineFactory.CreateInstallationMachine(new WorkflowPayload(manifest, payload.Payload.Context, payload.RepairRelatedApps, payload.Payload.Id, payload.Payload.Cancellation, payload.Payload.CheckLatestRelated));
				return await installationStateMachine.ProgressUntilCompletion(cancellationToken: cancellationToken);
			}

			private async Task<OperationResult> RepairStaging(Command payload, IReadOnlyDictionary<string, (OperationExitCodeEnum ExitCode, Manifest Manifest)> installRepairResults, CancellationToken cancellationToken)
			{
				// No matching staged entry is not an error: the installation repairs already done
				// make the result Success.
				if (!TryGetStagedVersion(payload, out StagingResume stagedVersion))
				{
					_logger.LogServiceWarn($"No staged version to repair for {payload.App}", nameof(Repair));
					return new OperationResult(OperationExitCodeEnum.Success);
				}

				// Staging is repaired only when the staged entry's version was itself repaired
				// successfully. If that version is absent from the results, TryGetValue leaves the
				// default tuple, and its exit code is returned.
				if (InstallationRepairFailed(installRepairResults, stagedVersion, out (OperationExitCodeEnum ExitCode, Manifest Manifest) installationRepair))
				{
					_logger.LogServiceWarn($"Cannot repair stage for {stagedVersion.App} {stagedVersion.Version} in {stagedVersion.Channel} since its installation was not repaired successfully", nameof(Repair));
					return new OperationResult(installationRepair.ExitCode);
				}

				// Reuses the manifest from that version's installation repair.
				StateMachineExecutionResult<StageStatus> executionResult =
					await ExecuteRepair(payload, cancellationToken, installationRepair);

				if (executionResult.IsSuccess)
				{
					return new OperationResult(OperationExitCodeEnum.Success);
				}
				if (cancellationToken.IsCancellationRequested)
				{
					return new OperationResult(OperationExitCodeEnum.FailedByTimeoutError);
				}

				_logger.LogServiceError($"Unexpected failure of {stagedVersion.App} {stagedVersion.Version} stage repair on {executionResult.StoppedOn.State}", nameof(Repair));
				return new OperationResult(executionResult.StoppedOn.State.ToOperationExitCodeEnum());
			}

			private async Task<StateMachineExecutionResult<StageStatus>> ExecuteRepair(Command payload, CancellationToken cancellationToken, (OperationExitCodeEnum ExitCode, Manifest Manifest) stageInstallationRepair)
			{
				(OperationExitCodeEnum _, Manifest manifest) = stageInstallationRepair;

				// Unlike the installation payload, this one is built without the RepairRelatedApps
				// flag.
				IStateMachineFor<StageStatus> stagingStateMachine = _stateMachineFactory.CreateStagingMachine(new WorkflowPayload(manifest, payload.Payload.Context, payload.Payload.Id, payload.Payload.Cancellation, payload.Payload.CheckLatestRelated));
				return await stagingStateMachine.ProgressUntilCompletion(cancellationToken: cancellationToken);
			}

			private static bool InstallationRepairFailed(IReadOnlyDictionary<string, (OperationExitCodeEnum ExitCode, Manifest Manifest)> installRepairResults, StagingResume stagedVersionFiltered, out (OperationExitCodeEnum ExitCode, Manifest Manifest) installationRepair)
			{
				// The lookup uses the dictionary's default string comparer, so the staged version
				// must equal a repaired version string exactly.
				bool manifestRepairCannotBeFound = !installRepairResults.TryGetValue(stagedVersionFiltered.Version, out installationRepair);
				bool installationWasNotRepairedSuccessfully = installationRepair.ExitCode != OperationExitCodeEnum.Success;
				return manifestRepairCannotBeFound || installationWasNotRepairedSuccessfully;
			}

			private bool TryGetStagedVersion(Command payload, out StagingResume resume)
			{
				ICollection<StagingResume> stagedApps = _stageRepository.GetStagedApplications(payload.App);

				// An entry matches when its app equals the command's app ignoring case, its
				// version equals the command's version exactly, and its channel equals the
				// command's channel ignoring case; an empty or null version or channel matches
				// any. E.g. an empty version and channel beta select whichever entry is in beta.
				// SingleOrDefault gives null for no match and throws if several entries match.
				resume = stagedApps
					.Select(stage => new { stage, isCorrectApp = stage.App.Equals(payload.App, StringComparison.InvariantCultureIgnoreCase) })
					.Select(a => new { a, versionFilter = string.IsNullOrEmpty(payload.Version) || a.stage.Version == payload.Version })
					.Select(a => new { a, channelFilter = string.IsNullOrEmpty(payload.Channel) || a.a.stage.Channel.Equals(payload.Channel, StringComparison.InvariantCultureIgnoreCase) })
					.Where(a => a.a.a.isCorrectApp && a.a.versionFilter && a.channelFilter)
					.Select(a => a.a.a.stage)
					.SingleOrDefault();

				return resume != null;
			}
		}
	}
}
