/*
 * Builds one timeout-coded failure entry per application from past staging and lifecycle records
 * and adds it to the operations-failure set. MigrateOperationsFailureHistory opens a unit of work
 * and asks GetLegacyLastFailures for a dictionary keyed by application name. It passes that
 * dictionary to RecordFailures to stage the inserts, then saves once. Staging failures are
 * gathered first, and lifecycle failures only fill in applications the staging pass left out.
 * Applications that are still installing are skipped by both passes, and applications with no
 * relevant operation log get no entry.
 */
using System.Linq.Expressions;
using InTouch.Domain;
using InTouch.DTO;
using InstallationStatus = InTouch.Domain.InstallationStatus;
using InTouch.Sqlite.Context;
using Microsoft.EntityFrameworkCore;
using static InTouch.Domain.InstalledVersionExtensions;
using static InTouch.Domain.StagingRecordExtensions;

namespace InTouch.Sqlite.Repositories.Healing;

internal class OperationsFailureMigratorRepository: BaseContextRepository, IOperationsFailureMigratorRepository
{
	public OperationsFailureMigratorRepository(IContextFactory factory): base(factory)
	{
	}

	/// <summary>
	/// Nothing reaches the database before SaveAsync, and the finally block disposes the context
	/// even when the query or the save throws.
	/// </summary>
	public async Task MigrateOperationsFailureHistory()
	{
		IDbContext context = UnitOfWork;

		try
		{
			IDictionary<string, OperationsFailure> lastFailures = GetLegacyLastFailures(context);

			RecordFailures(context, lastFailures);

			await SaveAsync(context).ConfigureAwait(false);
		}
		finally
		{
			context?.Dispose();
		}
	}

	/// <summary>
	/// The first query picks one Error or ErrorException staging record per application, the lowest
	/// Status and then the newest Date. It keeps the names whose chosen record is Error, and those
	/// applications are left out of the staging-failure pass.
	/// </summary>
	private static IDictionary<string, OperationsFailure> GetLegacyLastFailures(IDbContext context)
	{
		// Staging Records
		IEnumerable<string> stagedVersionsKeys = context.StagingRecords
			.Where(stagedAppRecord => stagedAppRecord.Status == StageStatus.Error || stagedAppRecord.Status == StageStatus.ErrorException)
			.Select(stagedAppRecord => stagedAppRecord.ApplicationId)
			.Distinct()
			.SelectMany(
				applicationId =>
					context.StagingRecords
						.Where(record => record.ApplicationId == applicationId)
						.Where(stagedAppRecord => stagedAppRecord.Status == StageStatus.Error || stagedAppRecord.Status == StageStatus.ErrorException)
						.OrderBy(record => record.ApplicationId)
						.ThenBy(stagedRecord => stagedRecord.Status)
						.ThenByDescending(stagedRecord => stagedRecord.Date)
						.Take(1))
			.ToList()
			.Select(stagedAppRecord => new
			{
				AppName = stagedAppRecord.Application.Name,
				Status = stagedAppRecord.Status == StageStatus.Error ? InstallationStatus.Installed : InstallationStatus.NotInstalled
			})
			.ToDictionary(t => t.AppName, t => t.Status)
			.Where(x => x.Value == InstallationStatus.Installed)
			.Select(x => x.Key)
			.Distinct();

		// Any application with a version matching WhereIsInstalling is listed, and grouping only
		// reduces it to one name each, so an install in progress is never recorded as a failure.
		IEnumerable<string> onGoingInstallation = context.InstalledVersions
			.Include(iv => iv.Application)
			.WhereIsInstalling() // 0. Get applications reporting their status
			.GroupBy(iv => iv.Application.Name, iv => iv)
			.Select(grp => grp.OrderByDescending(iv => iv.Date).First())
			.ToList()
			.Select(installedVersion => installedVersion.Application.Name)
			.Distinct();

		// For each application, this takes the newest staging record matching WhereIsFailure,
		// unless the application is in stagedVersionsKeys or onGoingInstallation.
		List<StagingRecord> stagingFailureRecords = context.StagingRecords
			.Select(stagedRecord => stagedRecord.ApplicationId)
			.Distinct()
			.SelectMany(
				applicationId =>
					context.StagingRecords
						.WhereIsFailure()
						.Where(record => record.ApplicationId == applicationId)
						.Where(record => stagedVersionsKeys.All(s => s != record.Application.Name))
						.Where(record => !onGoingInstallation.Contains(record.Application.Name))
						.OrderByDescending(y => y.Date)
						.Take(1))
			.ToList();

		// Date is the migration time, not the time of the original failure, and Code is always
		// Timeout. Channel comes from the staging record and only Type is read from the logs,
		// which is why records without a matching log are filtered out first.
		Dictionary<string, OperationsFailure> stagingFailures = stagingFailureRecords
			.Where(appStages => HasOperationLog(context, appStages.InstalledVersion))
			.Select(appStages => (appStages.Application.Name, new OperationsFailure
			{
				Date = DateTimeOffset.UtcNow,
				Parameters = string.Empty,
				Channel = appStages.Channel.Name,
				InstalledVersion = appStages.InstalledVersion,
				Code = OperationExitCodeEnum.Timeout.ToString(),
				Type = GetDetailsFromOperationLogs(context, appStages.InstalledVersion).Item2
			}))
			.ToDictionary(t => t.Item1, t => t.Item2);
		
		// Lifecycle Failures
		List<InstalledVersion> lifecycleFailures = context.InstalledVersions
			.Select(stagedRecord => stagedRecord.ApplicationId)
			.Distinct()
			.SelectMany(
				applicationId =>
					context.InstalledVersions
						.WhereIsFailure()
						.Where(installedVersion => installedVersion.ApplicationId == applicationId)
						.Where(record => !stagingFailures.Keys.Contains(record.Application.Name))
						.Where(installedVersion => !onGoingInstallation.Contains(installedVersion.Application.Name))
						.OrderByDescending(y => y.Date)
						.Take(1))
			.ToList();

		// Unlike the staging pass, Channel here comes from the newest operation log rather than
		// from the record itself.
		Dictionary<string, OperationsFailure> lifecycleFailureRecords = lifecycleFailures
			.Where(installedVersion => HasOperationLog(context, installedVersion))
			.Select(installedVersion =>
			{
				(string Channel, OperationType Type) details = GetDetailsFromOperationLogs(context, installedVersion);
				return (installedVersion.Application.Name, new OperationsFailure
				{
					Date = DateTimeOffset.UtcNow,
					Parameters = string.Empty,
					Channel = details.Channel,
					InstalledVersion = installedVersion,
					Code = OperationExitCodeEnum.Timeout.ToString(),
					Type = details.Type
				});
			})
			.ToDictionary(t => t.Item1, t => t.Item2);
			
		// The lifecycle pass excludes names already in stagingFailures, so the two dictionaries
		// never share a key and merging them cannot collide.
		return new[] { stagingFailures, lifecycleFailureRecords }
			.SelectMany(dict => dict)
			.ToDictionary(pair => pair.Key, pair => pair.Value);
	}

	private static (string Channel, OperationType Type) GetDetailsFromOperationLogs(IDbContext context, InstalledVersion installation)
	{
		IOrderedQueryable<OperationsLog> operations = OperationLogsOf(context, installation)
			.OrderByDescending(operation => operation.Date);
		// Callers skip installations with no matching operation log. Uninstall entries match any
		// version, and the newest matching entry wins.
		var details = operations.Select(operation => new
			{
				operation.Channel,
				operation.Type
			})
			.First();
		return (details.Channel, details.Type);
	}

	private static bool HasOperationLog(IDbContext context, InstalledVersion installation)
	{
		return OperationLogsOf(context, installation).Any();
	}

	private static IQueryable<OperationsLog> OperationLogsOf(IDbContext context, InstalledVersion installation)
	{
		// Example: for application A at version 2, a non-uninstall log for A at version 2 matches
		// and an Uninstall log for A at any version matches. A non-uninstall log at version 1 does
		// not match, and Lifecycle or Logs entries never do.
		return context.OperationsLogs.Where(operation =>
			operation.App == installation.Application.Name
			&& operation.Type != OperationType.Lifecycle
			&& operation.Type != OperationType.Logs
			&& ((operation.Type != OperationType.Uninstall && operation.Version == installation.Version) || operation.Type == OperationType.Uninstall));
	}
	
	/// <summary>
	/// Only applications that have no failure row yet receive one, so running the migration again
	/// adds nothing new. The rows are only tracked here and are written by the caller's SaveAsync.
	/// </summary>
	private static void RecordFailures(IDbContext context, IDictionary<string, OperationsFailure> failures)
	{
		// The existing names are loaded once, so the filter below checks against an in-memory
		// list.
		List<string> appsWithFailures = context.OperationsFailure.Select(of => of.InstalledVersion.Application.Name).ToList();
		var failuresToAdd = failures.Where(f => !appsWithFailures.Contains(f.Key)).Select(f => f.Value);
		context.OperationsFailure.AddRange(failuresToAdd);
	}
}
