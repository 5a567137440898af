/*
 * Applies pending Entity Framework migrations at startup, then runs data-fixing routines tied to
 * two specific migrations. The pending list is read before migrating, because afterwards those
 * names are no longer pending. Each routine runs only when its migration name appeared in that
 * list. Any failure is logged and rethrown.
 */
using InTouch.Logging;
using InTouch.Sqlite.Context;
using InTouch.Sqlite.Repositories.Healing;
using Microsoft.EntityFrameworkCore.Migrations;

namespace InTouch.Sqlite.Services;

internal class ContextMigrator(IContextFactory contextFactory,
    Velnonor.Logging.ILogger logger,
    IDateMigratorRepository dateMigratorRepository,
    IOperationsFailureMigratorRepository operationsFailureMigratorRepository) : IContextMigrator
{
    public async Task Migrate()
    {
        using var context = contextFactory.GetNewDbContext();
        try
        {
            var pendingMigrations = context.GetPendingMigrations().ToList();

            // Matching is by substring, so a migration id with a timestamp prefix still matches.
            var executeDateMigrationRoutine = pendingMigrations.Any(pm => pm.Contains("UpdatedAppsAndChannelsToBeCaseInsentiveAndAddedFileLinksForeignKey"));
            var executeOperationsFailureMigrationRoutine = pendingMigrations.Any(pm => pm.Contains("AddOperationsFailure"));

            var migrationService = context.Resolve<IMigrator>();
            await migrationService.MigrateAsync();

            logger.LogBootstrap("Migrations run successfully");

            if (executeDateMigrationRoutine)
                await dateMigratorRepository.MigrateDatesFromTextToBinary();

            if (executeOperationsFailureMigrationRoutine)
                await operationsFailureMigratorRepository.MigrateOperationsFailureHistory();
        }
        catch (Exception e)
        {
            logger.LogBootstrapError("Migrations failed", e);
            // Rethrown so callers see the failure after it has been logged.
            throw;
        }
    }
}
