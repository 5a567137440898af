/*
 * Single asynchronous failure-history migration with no inputs or result.
 */
namespace InTouch.Sqlite.Repositories.Healing;

public interface IOperationsFailureMigratorRepository
{
    Task MigrateOperationsFailureHistory();
}
