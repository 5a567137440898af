/*
 * Rewrites text-form Date values in four tables into typed DateTimeOffset values. Each helper runs
 * a raw SQL query for rows whose Date contains a colon, loads the tracked entities with those Ids,
 * parses each text date and assigns it to the entity. All four helpers share the one context taken
 * from UnitOfWork, and nothing is written until the single SaveChangesAsync at the end.
 */
namespace InTouch.Sqlite.Repositories.Healing
{
	using InTouch.Sqlite.Context;
	using InTouch.Domain;
	using Microsoft.EntityFrameworkCore;

	internal class DateMigratorRepository(IContextFactory factory) : BaseContextRepository(factory), IDateMigratorRepository
	{
		public async Task MigrateDatesFromTextToBinary()
		{
			using var context = UnitOfWork;
			MigrateInstalledVersionsDates(context);

			MigrateOperationLogsDates(context);

			MigratePreRequisiteLogsDates(context);

			MigrateStagingRecordsDates(context);

			// This runs only after all four helpers finish, so a parse failure in any table throws
			// first and no table is saved.
			await context.SaveChangesAsync();
		}

		private static void MigrateStagingRecordsDates(IDbContext context)
		{
			// A colon marks a date still held as text, such as "2024-01-05 10:30:00+00:00"; the
			// query maps only Id and Date onto DatesConsistencyChecker.
			var rawStagingRecordsWithDateInconsistency = context.DatesConsistencyChecker.FromSqlRaw("Select Id, Date From stagingrecords Where Date like '%:%'");

			var stagingRecordsById = context.StagingRecords
				.Where(iv => rawStagingRecordsWithDateInconsistency.Select(x => x.Id).Contains(iv.Id));

			// The join pairs each tracked entity with its raw text, and ToList runs the query;
			// assigning Date lets change tracking mark the entity modified.
			rawStagingRecordsWithDateInconsistency.Join(stagingRecordsById, x => x.Id, y => y.Id, (x, y) => new { y, x.Date }).ToList()
				.ForEach(iv =>
				{
					iv.y.Date = DateTimeOffset.Parse(iv.Date);
				});
		}

		/// <summary>
		/// Same steps as MigrateStagingRecordsDates, run against prerequisitelogs.
		/// </summary>
		private static void MigratePreRequisiteLogsDates(IDbContext context)
		{
			var rawPreRequisiteLogsWithDateInconsistency = context.DatesConsistencyChecker.FromSqlRaw("Select Id, Date From prerequisitelogs Where Date like '%:%'");

			var preRequisiteLogsById = context.PreRequisiteLogs
				.Where(iv => rawPreRequisiteLogsWithDateInconsistency.Select(x => x.Id).Contains(iv.Id));

			rawPreRequisiteLogsWithDateInconsistency.Join(preRequisiteLogsById, x => x.Id, y => y.Id, (x, y) => new { y, x.Date }).ToList()
				.ForEach(iv =>
				{
					iv.y.Date = DateTimeOffset.Parse(iv.Date);
				});
		}

		/// <summary>
		/// Same steps, run against operationslogs.
		/// </summary>
		private static void MigrateOperationLogsDates(IDbContext context)
		{
			var rawOperationsLogWithDateInconsistency = context.DatesConsistencyChecker.FromSqlRaw("Select Id, Date From operationslogs Where Date like '%:%'");

			var operationsLogsById = context.OperationsLogs
				.Where(iv => rawOperationsLogWithDateInconsistency.Select(x => x.Id).Contains(iv.Id));

			rawOperationsLogWithDateInconsistency.Join(operationsLogsById, x => x.Id, y => y.Id, (x, y) => new { y, x.Date }).ToList()
				.ForEach(iv =>
				{
					iv.y.Date = DateTimeOffset.Parse(iv.Date);
				});
		}

		/// <summary>
		/// Same steps, run against installedversions.
		/// </summary>
		private static void MigrateInstalledVersionsDates(IDbContext context)
		{
			var rawInstalledVersionsWithDateInconsistency = context.DatesConsistencyChecker.FromSqlRaw("Select Id, Date From installedversions Where Date like '%:%'");

			var installedVersionsById = context.InstalledVersions
				.Where(iv => rawInstalledVersionsWithDateInconsistency.Select(x => x.Id).Contains(iv.Id));

			rawInstalledVersionsWithDateInconsistency.Join(installedVersionsById, x => x.Id, y => y.Id, (x, y) => new { y, x.Date }).ToList()
				.ForEach(iv =>
				{
					iv.y.Date = DateTimeOffset.Parse(iv.Date);
				});
		}
	}
}
